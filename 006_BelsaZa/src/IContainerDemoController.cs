/// <summary>
/// Demo hook called when content is bought, with an amount and a ResourceType.
/// </summary>
public interface IContainerDemoController
{
	void ContentBeenPurchased(int amount, ResourceType resourceType);
}
