/// <summary>
/// For the Test View
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// The view side of the sample screen.
    /// </summary>
    public interface IMVP_SampleView : IGUIView
    {
        /// <summary>
        /// Test
        /// </summary>
        string TitleText { get; set; }
    }
}
