namespace BelsaZa
{
    /// <summary>
    /// Marks tutorial views, which never hold back GUIManager's queue.
    /// </summary>
    public interface ITutorialView
    {
    }
}
