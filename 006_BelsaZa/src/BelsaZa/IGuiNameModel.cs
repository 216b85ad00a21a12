using System;

/// <summary>
/// For the GuiName
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Template model that holds a single placeholder string.
    /// </summary>
    public interface IGuiNameModel : IDisposable, IGUIModel
    {
        string Dummy { get; set; }
    }
}
