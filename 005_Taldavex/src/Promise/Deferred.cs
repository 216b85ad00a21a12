/*
 * Gives a non-generic Deferred over object, named "Deferred" unless a name is passed.
 */
using UnityEngine;

namespace Taldavex.Promise
{
    public class Deferred : Deferred<object>
    {
        public Deferred() : this("Deferred")
        {
        }

        public Deferred(string name) : base(name, null)
        {
        }
    }
}
