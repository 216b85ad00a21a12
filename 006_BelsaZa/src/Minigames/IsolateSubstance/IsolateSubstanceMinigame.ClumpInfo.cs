using System.Collections.Generic;
using UnityEngine;

namespace Minigames.IsolateSubstance
{
    public partial class IsolateSubstanceMinigame
    {
        private partial class ClumpInfo
        {
            /// <summary>
            /// Looks for a free place for item on the orbit round center that passes through pos:
            /// steps places evenly spaced on the circle, the first at pos. A place is free when the item
            /// there stays inside its borders and overlaps no formed item; the first free one goes to
            /// pos. The orbit is at least StepRadius wide. The item itself is left where it was.
            /// </summary>
            private bool FindEmptySpaceOnOrbit(InstantiateObj item, Vector3 center, ref Vector3 pos, List<InstantiateObj> formed, int steps)
            {
                Vector3 itemPos = item.pos;
                bool isAnswer = item.mType == ItemToIsolate.ItemType.virus;
                float radius = Mathf.Max(Vector3.Distance(center, pos), StepRadius);
                float startAngle = Mathf.Atan2(pos.y - center.y, pos.x - center.x);
                bool found = false;

                for (int i = 0; i < steps && !found; i++)
                {
                    float angle = startAngle + i * 2f * Mathf.PI / steps;
                    item.pos = center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
                    if (ObjectInBorders(item, isAnswer) && overlapped(item, formed) == null)
                    {
                        pos = item.pos;
                        found = true;
                    }
                }

                item.pos = itemPos;
                return found;
            }
        }
    }
}
