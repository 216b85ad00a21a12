using System;

/// <summary>
/// Names the item_class whose resources become the items of this config.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SwrveClassAttribute : Attribute
{
	public SwrveClassAttribute(string itemClass)
	{
		ItemClass = itemClass;
	}

	public string ItemClass { get; private set; }
}
