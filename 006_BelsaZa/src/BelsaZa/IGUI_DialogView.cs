/// <summary>
/// For the Dialog
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The view side of the placeholder dialog.
    /// </summary>
    public interface IGUI_DialogView : IGUIView
    {
        string Dummy { get; set; }
    }
}
