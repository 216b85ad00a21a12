/// <summary>
/// For the GuiName
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Template view that holds a single placeholder string.
    /// </summary>
    public interface IGuiNameView : IGUIView
    {
        string Dummy { get; set; }
    }
}
