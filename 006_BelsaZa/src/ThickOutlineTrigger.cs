/// <summary>
/// Supplies "LargeOutline" as the trigger name for its AnimatorTriggerOnEnable base.
/// </summary>
public class ThickOutlineTrigger : AnimatorTriggerOnEnable
{
	protected override string TriggerName
	{
		get
		{
			return "LargeOutline";
		}
	}
}
