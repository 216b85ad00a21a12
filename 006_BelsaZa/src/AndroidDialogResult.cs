/// <summary>
/// Outcomes of an Android dialog, from plain YES and NO to rating choices such as RATED and REMIND.
/// </summary>
public enum AndroidDialogResult
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}
