using System;
using System.Globalization;

public static class TypeUtils
{
	/// <summary>
	/// Converts a received string to the given type, reading numbers in the invariant culture and
	/// arrays as comma separated values ("3,5,8"). Returns null when the string does not convert.
	/// </summary>
	public static object Cast(string value, Type type)
	{
		if (type == typeof(string))
		{
			return value;
		}

		if (type.IsArray)
		{
			string[] parts = value.Split(',');
			Array array = Array.CreateInstance(type.GetElementType(), parts.Length);

			for (int i = 0; i < parts.Length; i++)
			{
				object element = Cast(parts[i], type.GetElementType());

				if (element == null)
				{
					return null;
				}

				array.SetValue(element, i);
			}

			return array;
		}

		try
		{
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		catch (FormatException)
		{
			return null;
		}
		catch (InvalidCastException)
		{
			return null;
		}
		catch (OverflowException)
		{
			return null;
		}
	}
}
