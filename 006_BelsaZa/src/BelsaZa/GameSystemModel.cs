namespace BelsaZa
{
    using UnityEngine;
    using System;

    /// <summary>
    /// View model for the GUI Dialog.
    /// </summary>
    public sealed class GameSystemModel : IDisposable, IGUIModel, IGameSystemModel // This could instead be a base IGUIModel
    {
        public GameSystemModel()
        {
        }

        public void Dispose()
        {
        }
    }
}
