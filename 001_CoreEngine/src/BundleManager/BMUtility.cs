/*
 * Helpers for the bundle code: swapping values, casting loose JSON lists and objects to typed
 * collections, reading dictionary entries with a fallback, and MiniJson conversion with
 * tab-indented output.
 */
namespace CoreEngine.BundleManager
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using MiniJson;

	internal static class BMUtility
	{
		internal static void Swap<T>(ref T a, ref T b)
		{
			var t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// Null gives null; an element of the wrong type throws InvalidCastException.
		/// </summary>
		internal static List<T> Cast<T>(this IList<object> list)
		{
			if (list != null)
			{
				var vals = new List<T>(list.Count);

				foreach (object entry in list)
				{
					vals.Add((T) entry);
				}

				return vals;
			}
			return null;
		}

		internal static Dictionary<string, T> Cast<T>(this IDictionary<string, object> dico)
		{
			if (dico != null)
			{
				var d = new Dictionary<string, T>(dico.Count);

				foreach (var entry in dico)
				{
					d.Add(entry.Key, (T) entry.Value);
				}
				return d;
			}
			return null;
		}

		/// <summary>
		/// A missing key or a value of another type yields defVal; when the caller omits it,
		/// default(T) is used.
		/// </summary>
		internal static T Val<T>(this IDictionary<string, object> dico, string key, [Optional] T defVal)
		{
			try
			{
				return dico.ContainsKey(key) ? (T) dico[key] : defVal;
			}
			catch (InvalidCastException)
			{
				return defVal;
			}
		}

	#region JSon utilities

		internal static T FromJSON<T>(this String jsonString)
		{
			return (T)Json.Deserialize(jsonString);
		}

		internal static String ToJSON( this Object obj )
		{
			return Json.Serialize(obj, "\t");
		}

	#endregion
	}
}
