/*
 * Gives analytics the app's full version string and always reports integration mode as on.
 */
namespace FenteRa.Analytics
{
    public class AnalyticsConfig:FenteRa.Analytics.IConfig
    {
	    public override string VersionName {
		    get { return AppInfos.FullVersionNumber; }
	    }

	    public override bool IsIntegration {
		    get { return true;	}
	    }
    }
}
