/// <summary>
/// Crime-scene thumbnail positions whose state change the case screen waits for. The LK scenes
/// sit at positions 6 and 7 (InvestigationMenuController.GetLKHoNames), and their reveal starts
/// at the first of them.
/// </summary>
public enum HoState
{
	EXPLODE_LK_START = 6
}
