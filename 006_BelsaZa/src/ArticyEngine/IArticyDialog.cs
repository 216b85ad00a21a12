using System.Collections.Generic;

namespace ArticyEngine
{
	/// <summary>
	/// A dialog task: its lines are the dialogue fragments it holds (ArticyWrapper.GetDialogContents).
	/// </summary>
	public interface IArticyDialog : IArticyObject
	{
		sbyte DialogType { get; }
		string WallID { get; }
		List<string> GetBackgrounds();
	}
}
