using System;

namespace Taldavex
{
    /// <summary>
    /// Handlers to pass where a callback is required.
    /// </summary>
    public static class F
    {
        /// <summary>
        /// A catch handler for failures that are deliberately of no consequence: it does nothing.
        /// </summary>
        public static void IgnoreException(Exception ex)
        {
        }
    }
}
