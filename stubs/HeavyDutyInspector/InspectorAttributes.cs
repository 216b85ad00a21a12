// Stand-in for the inspector attributes of the editor add-ons the game uses outside HeavyDutyInspector ([Slider], [HelpBox]): plain attributes.
using System;
using UnityEngine;

public class SliderAttribute : PropertyAttribute
{
	public SliderAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float min { get; private set; }
	public float max { get; private set; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
public class HelpBoxAttribute : Attribute
{
	public HelpBoxAttribute(string message)
	{
		this.message = message;
	}

	public string message { get; private set; }
}
