/// <summary>
/// Supplies "SmallOutline" as the trigger name for its AnimatorTriggerOnEnable base.
/// </summary>
public class ThinOutlineTrigger : AnimatorTriggerOnEnable
{
	protected override string TriggerName
	{
		get
		{
			return "SmallOutline";
		}
	}
}
