// Stand-in for the Heavy-Duty Inspector editor attributes (HeavyDutyInspector) and NamedMonoBehaviour: plain attributes that only the editor would read.
using UnityEngine;

namespace HeavyDutyInspector
{
	public enum ColorEnum
	{
		White,
		Cyan
	}

	public class ComplexHeaderAttribute : PropertyAttribute
	{
		public ComplexHeaderAttribute(string text, Style style, Alignment textAlignment, ColorEnum textColor, ColorEnum backgroundColor)
		{
			this.text = text;
			this.style = style;
			this.textAlignment = textAlignment;
			this.textColor = textColor;
			this.backgroundColor = backgroundColor;
		}

		public string text { get; private set; }
		public Style style { get; private set; }
		public Alignment textAlignment { get; private set; }
		public ColorEnum textColor { get; private set; }
		public ColorEnum backgroundColor { get; private set; }
	}

	public class CommentAttribute : PropertyAttribute
	{
		public CommentAttribute(string comment)
		{
			this.comment = comment;
		}

		public string comment { get; private set; }
	}

	public class ComponentSelectionAttribute : PropertyAttribute
	{
	}

	public class DictionaryAttribute : PropertyAttribute
	{
		public DictionaryAttribute(string valuesListName)
		{
			this.valuesListName = valuesListName;
		}

		public string valuesListName { get; private set; }
	}
}

/// <summary>
/// A MonoBehaviour the inspector lists by name.
/// </summary>
public class NamedMonoBehaviour : MonoBehaviour
{
}
