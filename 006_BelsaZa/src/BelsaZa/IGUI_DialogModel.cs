using System;

/// <summary>
/// For the Dialog
/// </summary>
namespace BelsaZa
{
    /// <summary>
    /// Template contract that holds a single placeholder string.
    /// </summary>
    public interface IGUI_DialogModel : IDisposable, IGUIModel
    {
        string Dummy { get; set; }
    }
}
