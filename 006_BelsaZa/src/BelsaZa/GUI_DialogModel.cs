namespace BelsaZa
{
    using System;

    /// <summary>
    /// View model for the GUI Dialog.
    /// </summary>
    public sealed class GUI_DialogModel : IDisposable, IGUIModel, IGUI_DialogModel // This could instead be a base IGUIModel
    {
        public GUI_DialogModel()
        {
            Dummy = string.Empty;
        }

        public string Dummy { get; set; }

        public void Dispose()
        {
        }
    }
}
