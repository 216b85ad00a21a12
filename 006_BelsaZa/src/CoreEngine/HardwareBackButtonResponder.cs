namespace CoreEngine
{
	/// <summary>
	/// Something that closes on the hardware back button, registered with HardwareBackButtonListener
	/// under a priority.
	/// </summary>
	public interface HardwareBackButtonResponder
	{
		void OnBackPressed();
	}
}
