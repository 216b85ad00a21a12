/// <summary>
/// Starting download state; leaving it before any entry hides nothing.
/// </summary>
public class CaseDownloadNullState : CaseDownloadState { }
