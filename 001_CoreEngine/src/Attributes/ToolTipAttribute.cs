using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// Inspector hint shown over a field.
	/// </summary>
	public class ToolTipAttribute : PropertyAttribute
	{
		public readonly string[] mLines;

		public ToolTipAttribute(params string[] lines)
		{
			mLines = lines;
		}
	}
}
