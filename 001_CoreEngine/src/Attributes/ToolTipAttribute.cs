using UnityEngine;

namespace CoreEngine
{
	/// <summary>
	/// Inspector hint shown over a field.
	/// </summary>
	public class ToolTipAttribute : PropertyAttribute
	{
		public readonly string mText;

		public ToolTipAttribute(string text)
		{
			mText = text;
		}
	}
}
