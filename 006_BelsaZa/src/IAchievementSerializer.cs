/// <summary>
/// Typed key-value persistence for achievements, keyed by string ID. Each Load call takes a default
/// value for the implementer to fall back on, and DeleteKey removes a single entry.
/// </summary>
public interface IAchievementSerializer
{
	void SaveLong(string ID, long value);

	long LoadLong(string ID, long defaultValue);

	void SaveInt(string ID, int value);

	int LoadInt(string ID, int defaultValue);

	void SaveFloat(string ID, float value);

	float LoadFloat(string ID, float defaultValue);

	void SaveBool(string ID, bool value);

	bool LoadBool(string ID, bool defaultValue);

	void DeleteKey(string ID);
}
