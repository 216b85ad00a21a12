using System;

/// <summary>
/// One item of a [SwrveClass] config; mUID is the uid of the resource it was filled from.
/// </summary>
[Serializable]
public class SwrveClassItem
{
	public string mUID;
}
