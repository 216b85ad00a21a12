namespace FenteRa.Analytics
{
    /// <summary>
    /// Where an analytics event goes: the game's event service (through SwrveWrapper), the
    /// AccessC log kept by FenteRaAnalytics, or both. All and ALL are the names callers give both.
    /// </summary>
    [System.Flags]
    public enum TargetedAnalytics
    {
        Events = 1,
        AccessC = 2,
        Both = Events | AccessC,
        All = Both,
        ALL = Both
    }
}
