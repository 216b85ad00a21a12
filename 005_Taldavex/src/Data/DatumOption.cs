namespace Taldavex.Data
{
    /// <summary>
    /// Where a datum is meant to travel, named by the datums that take it instead of a version.
    /// </summary>
    public enum DatumOption
    {
        SaveToStreaming,
        SaveToServer,
    }
}
