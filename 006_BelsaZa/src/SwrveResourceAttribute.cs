using System;

/// <summary>
/// Names the key of the received resource that fills this field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SwrveResourceAttribute : Attribute
{
	public SwrveResourceAttribute(string resourceName)
	{
		ResourceName = resourceName;
	}

	public string ResourceName { get; private set; }
}
