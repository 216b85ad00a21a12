using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class MethodsExtension
{
	/// <summary>
	/// Digits grouped by three with a space and no decimals, e.g. 1234567 gives "1 234 567"; the
	/// form IncrementTextAdditive reads back.
	/// </summary>
	private static readonly NumberFormatInfo sThousandsFormat = new NumberFormatInfo
	{
		NumberGroupSeparator = " ",
		NumberDecimalDigits = 0
	};

	private static readonly string[] sStorageUnits = { "B", "KB", "MB", "GB", "TB" };

	public static string ToStringWithThousandsSeparator(this int value)
	{
		return value.ToString("N0", sThousandsFormat);
	}

	public static string ToStringWithThousandsSeparator(this long value)
	{
		return value.ToString("N0", sThousandsFormat);
	}

	/// <summary>
	/// A byte count in the largest binary unit that keeps it at 1 or more, with one decimal, e.g.
	/// 1L << 20 gives "1.0MB".
	/// </summary>
	public static string ToStorageString(this long bytes)
	{
		double size = bytes;
		int unit = 0;
		while (System.Math.Abs(size) >= 1024d && unit < sStorageUnits.Length - 1)
		{
			size /= 1024d;
			unit++;
		}
		return size.ToString("0.0", CultureInfo.InvariantCulture) + sStorageUnits[unit];
	}

	public static bool IsNullOrEmpty(this string[] array)
	{
		return array == null || array.Length == 0;
	}

	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		return component != null ? component : go.AddComponent<T>();
	}

	/// <summary>
	/// The items outside the intersection: those of first not in second, then those of second not
	/// in first.
	/// </summary>
	public static IEnumerable<T> Extersect<T>(this IEnumerable<T> first, IEnumerable<T> second)
	{
		return first.Except(second).Concat(second.Except(first));
	}
}
