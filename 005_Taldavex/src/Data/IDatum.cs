using System;

namespace Taldavex.Data
{
    /// <summary>
    /// A datum of any type, for listeners that only need to know it changed.
    /// </summary>
    public interface IDatum
    {
        event Action UntypedOnChange;
    }
}
