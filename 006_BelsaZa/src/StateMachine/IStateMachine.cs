/*
 * State machine contract built from int-to-string node maps, plus an Apply call.
 */
using System.Collections.Generic;

namespace StateMachine
{
    public interface IStateMachine
    {
		void AddNode(IDictionary<int, string> node);
		void Apply();
    }
}
