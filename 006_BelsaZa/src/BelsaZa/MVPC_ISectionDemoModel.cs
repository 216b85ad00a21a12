using System;
using System.Collections.Generic;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// MV ISection demo.
/// </summary>
public interface MVPC_ISectionDemoModel : IDisposable, IGUIModel
{
    /// <summary>
    /// Placeholder text shared with the view.
    /// </summary>
    string Dummy { get; set; }

    /// <summary>
    /// Names fed to the view's SetupButtonsNames.
    /// </summary>
    List<string> GetButtonsNames();
}
}
