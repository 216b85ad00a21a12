using System;

namespace CoreEngine
{
	/// <summary>
	/// Names the JSON key a property of a [JsonSerializable] class is written under.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class JsonValueAttribute : Attribute
	{
		public readonly string mKey;

		public JsonValueAttribute(string key)
		{
			mKey = key;
		}
	}
}
