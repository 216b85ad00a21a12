// Stand-in for the native device-id plugin (SystemInfoHelperBinding): a stable device id and a "keychain" id, both kept as files in the data root.
using System;
using System.IO;
using UnityEngine;

public static class SystemInfoHelperBinding
{
	const string DeviceIdFile = ".device_unique_identifier";
	const string KeychainIdFile = ".keychain_device_id";

	/// <summary>
	/// This device's id: made once (a new GUID) and kept in Application.persistentDataPath.
	/// </summary>
	public static string DeviceUniqueIdentifier
	{
		get
		{
			string id = Read(DeviceIdFile);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString("N");
				Write(DeviceIdFile, id);
			}
			return id;
		}
	}

	/// <summary>
	/// The id kept for the game across installs; empty until set.
	/// </summary>
	public static string KeychainDeviceID
	{
		get { return Read(KeychainIdFile) ?? string.Empty; }
		set { Write(KeychainIdFile, value ?? string.Empty); }
	}

	/// <summary>
	/// The id the game goes by: the keychain id once one is set, else the device id.
	/// </summary>
	public static string UniqueID
	{
		get
		{
			string id = KeychainDeviceID;
			return string.IsNullOrEmpty(id) ? DeviceUniqueIdentifier : id;
		}
	}

	static string Read(string file)
	{
		string path = Path.Combine(Application.persistentDataPath, file);
		return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
	}

	static void Write(string file, string value)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, file), value);
	}
}
