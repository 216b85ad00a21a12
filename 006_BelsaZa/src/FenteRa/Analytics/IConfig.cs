namespace FenteRa.Analytics
{
    /// <summary>
    /// What the analytics layer reads from the game about its build. An abstract class despite
    /// the I: the game's AnalyticsConfig overrides these.
    /// </summary>
    public abstract class IConfig
    {
        public abstract string VersionName
        {
            get;
        }

        public abstract bool IsIntegration
        {
            get;
        }
    }
}
