/*
 * Holds a single settable string, initialized to empty, and has nothing to release on disposal.
 */
using System;

namespace BelsaZa
{
    public sealed class GuiNameModel : IGuiNameModel, IDisposable
    {
        public GuiNameModel() 
        {
            Dummy = string.Empty;
        }
        
        public string Dummy { get; set; }

        public void Dispose() { }
    }
}
