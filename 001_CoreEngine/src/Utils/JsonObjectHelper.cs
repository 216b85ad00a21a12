using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace CoreEngine
{
	/// <summary>
	/// Writes objects as JSON: a [JsonSerializable] object becomes a JSON object of its
	/// [JsonValue] properties (private ones included), a list becomes a JSON array, and other
	/// values are written as they are.
	/// </summary>
	public static class JsonObjectHelper
	{
		public static string Serialize(object obj)
		{
			return MiniJSON.Json.Serialize(ToJsonValue(obj));
		}

		private static object ToJsonValue(object obj)
		{
			if (obj == null || obj is string || obj is IDictionary)
			{
				return obj;
			}

			var type = obj.GetType();
			if (type.IsDefined(typeof(JsonSerializableAttribute), true))
			{
				var values = new Dictionary<string, object>();
				foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var attribute = (JsonValueAttribute)Attribute.GetCustomAttribute(property, typeof(JsonValueAttribute));
					if (attribute != null)
					{
						values[attribute.mKey] = ToJsonValue(property.GetValue(obj, null));
					}
				}
				return values;
			}

			var items = obj as IEnumerable;
			if (items != null)
			{
				var list = new List<object>();
				foreach (var item in items)
				{
					list.Add(ToJsonValue(item));
				}
				return list;
			}

			return obj;
		}
	}
}
