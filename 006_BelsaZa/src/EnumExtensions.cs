using System;

public static class EnumExtensions
{
	/// <summary>
	/// True when value names a member of T (case sensitive); numbers that name no member fail.
	/// </summary>
	public static bool TryParseEnum<T>(string value, out T result) where T : struct
	{
		return Enum.TryParse(value, false, out result) && Enum.IsDefined(typeof(T), result);
	}
}
