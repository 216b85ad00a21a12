using System;

namespace CoreEngine
{
	/// <summary>
	/// A version number Major.Minor.BugFixRevision, set in the inspector.
	/// </summary>
	[Serializable]
	public class Version
	{
		public int Major;
		public int Minor;
		public int BugFixRevision;
	}
}
