/*
 * Two callback types with no result: one takes a CEvent, one takes nothing.
 */
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void DataEventHandlerFunction(CEvent e);

	public delegate void EventHandlerFunction();


}
