using System;
using UnityEngine;

/// <summary>
/// Checks the running version against the version ForceUpdateConfig asks for (the development
/// version in a debug build, the production version otherwise); when the running one is older, a
/// popup asks the player to update and its close opens the store page.
/// </summary>
public static class UpdateWatcher
{
	private const string UpdateTitle = "POPUP_UPDATE_TITLE";
	private const string UpdateMessage = "POPUP_UPDATE_MESSAGE";

	public static void VerifyUpdate()
	{
		var config = SwrveConfig.Get<ForceUpdateConfig>();
		string required = Debug.isDebugBuild ? config.GetDeveloppementVersion() : config.GetProductionVersion();

		Version requiredVersion;
		Version currentVersion;
		// No (or an unreadable) version in the config asks for nothing.
		if (!Version.TryParse(required, out requiredVersion) || !Version.TryParse(AppInfos.FullVersionNumber, out currentVersion))
		{
			return;
		}

		if (currentVersion < requiredVersion)
		{
			string storeLink = config.GetStoreLink();
			GenericMessagePopup.Show(UpdateTitle, UpdateMessage, () => Application.OpenURL(storeLink));
		}
	}
}
