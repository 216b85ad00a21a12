/*
 * Exposes the build's version and revision through static properties backed by a scene singleton,
 * which replaces any earlier instance. Awake reads a text file from streaming assets, takes the
 * text before the first colon as the revision and builds a friendly label from both parts, then
 * logs the version to analytics. The label shows in the cheat menu while the component is enabled.
 */
using System.IO;
using UnityEngine;
using CoreEngine;
using FenteRa.Analytics;

public class AppInfos : PersistentSceneSingleton<AppInfos>
{
	private const string Environment = "release";
	private const string VersionFile = "version.txt";

	[SerializeField]
	private Version mActiveVersion;
	private string mRevision;
	private string mFriendlyRevision;

	public static string FullVersionNumber
	{
		get 
		{
			if (HasInstance)
			{
				var version = Instance.mActiveVersion;
				return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.BugFixRevision);
			}
			return "0.0.0";
		}
	}

	//correspond au dernier tag de commit
	public static string Revision
	{
		get { return HasInstance ? Instance.mRevision : string.Empty; }
	}

	public static string FriendlyRevision
	{
		get { return Instance.mFriendlyRevision; }
	}

	public static string VersionAndRevision
	{
		get 
		{ 
			if (string.IsNullOrEmpty(Revision))
			{
				return FullVersionNumber;
			}
			else
			{
				return FullVersionNumber + " (" + Revision + ")";
			}
		}
	}

	public override void Awake()
	{
		if (HasInstance)
			Destroy(Instance.gameObject);

		base.Awake();

		var path = Path.Combine(Application.streamingAssetsPath, VersionFile);
		string contents;

		// A path with a scheme cannot be read through File, so it is loaded with WWW, and Awake
		// blocks in a busy loop until the load ends.
		if (path.Contains("://"))
		{
			var loader = new WWW(path);

			while (!loader.isDone) { }// attend la fin du chargement

			contents = loader.text;
		}
		else
			contents = File.ReadAllText(path);


		// The limit of 2 splits only at the first colon: "abc:Build 7" gives revision "abc" and
		// label "Build 7 abc". The file needs a colon, because token[1] is read.
		var token = contents.Split(new[] { ':' }, 2);

		mRevision = token[0];
		mFriendlyRevision = string.Format("{0} {1}", token[1], token[0]);


		FenteRaAnalytics.LogEvent("Tracking;GameVersion", new System.Collections.Generic.Dictionary<string, object>{{"version", FullVersionNumber}, {"environment", Environment}, {"build", Revision}});
	}

	public void OnEnable()
	{
		CheatMenu.AddLabel("version", FriendlyRevision);
	}

	public void OnDisable()
	{
		CheatMenu.RemoveItem("version");
	}
}
