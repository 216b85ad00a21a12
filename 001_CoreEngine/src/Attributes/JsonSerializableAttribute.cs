using System;

namespace CoreEngine
{
	/// <summary>
	/// Marks a class whose [JsonValue] properties JsonObjectHelper writes as a JSON object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class JsonSerializableAttribute : Attribute
	{
	}
}
