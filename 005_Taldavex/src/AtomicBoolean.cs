using System.Threading;

namespace Taldavex
{
    /// <summary>
    /// A bool read and written atomically.
    /// </summary>
    public class AtomicBoolean
    {
        private int mValue;

        public AtomicBoolean(bool value)
        {
            mValue = value ? 1 : 0;
        }

        /// <summary>
        /// Stores value and returns the value it replaced.
        /// </summary>
        public bool GetSet(bool value)
        {
            return Interlocked.Exchange(ref mValue, value ? 1 : 0) != 0;
        }
    }
}
