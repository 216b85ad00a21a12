/*
 * Persists achievement values in Unity PlayerPrefs under the given ID. Long values are not
 * supported: both long methods throw NotSupportedException.
 */
using UnityEngine;

public class AchievementSerializerImpl : IAchievementSerializer
{
	public void SaveLong(string ID, long value)
	{
		throw new System.NotSupportedException();
	}

	public long LoadLong(string ID, long defaultValue)
	{
		throw new System.NotSupportedException();
	}

	public void SaveInt(string ID, int value)
	{
		PlayerPrefs.SetInt(ID, value);
	}
	
	public int LoadInt(string ID, int defaultValue)
	{
		return PlayerPrefs.GetInt(ID, defaultValue);
	}
	
	public void SaveFloat(string ID, float value)
	{
		PlayerPrefs.SetFloat(ID, value);
	}
	
	public float LoadFloat(string ID, float defaultValue)
	{
		return PlayerPrefs.GetFloat(ID, defaultValue);
	}
	
	/// <summary>
	/// A bool is stored as the int 1 or 0.
	/// </summary>
	public void SaveBool(string ID, bool value)
	{
		int boolInt = 0;
		if(value)
			boolInt = 1;
		else
			boolInt = 0;
		PlayerPrefs.SetInt(ID, boolInt);
	}
	
	/// <summary>
	/// The default becomes 1 or 0 for GetInt, and only a stored 1 reads as true.
	/// </summary>
	public bool LoadBool(string ID, bool defaultValue)
	{	
		int boolInt = 0;
		if(defaultValue)
			boolInt = 1;
		return PlayerPrefs.GetInt(ID, boolInt) == 1;
	}
	
	public void DeleteKey(string ID)
	{
		PlayerPrefs.DeleteKey(ID);
	}
}
