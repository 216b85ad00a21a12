/// <summary>
/// Reads a locale id through the LocalizationManager tables.
/// </summary>
public static class StringLocalExtension
{
	public static string GetLocal(this string localeId)
	{
		return LocalizationManager.GetLocal(localeId);
	}
}
