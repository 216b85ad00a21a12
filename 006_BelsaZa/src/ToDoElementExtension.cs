/// <summary>
/// Detaches the element from its parent, keeping its world position, and destroys its GameObject; a
/// null element is ignored.
/// </summary>
public static class ToDoElementExtension
{
    public static void SafeDestroy(this ToDoElement element)
    {
        if (element == null)
        {
            return;
        }

        element.transform.SetParent(null, true);
        UnityEngine.Object.Destroy(element.gameObject);
    }
}
