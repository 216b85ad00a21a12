/*
 * Tests whether a point lies within an angular sector centred on this object, using screen
 * positions from the main camera. Angle sets the sector's centre, Size sets its width, and
 * RotationOffset adds a turn to both bounds.
 */
using UnityEngine;

namespace Minigames.KillSyringe
{
    public class SimpleAngleCollider : MonoBehaviour
    {
        public static bool Collision(Vector3 point, SimpleAngleCollider collider)
        {
            Vector3 screenPointA = Camera.main.WorldToScreenPoint(point);
            Vector3 screenPointB = Camera.main.WorldToScreenPoint(collider.transform.position);
            var dif = screenPointA - screenPointB;
            // Atan2 gives -180 to 180, but sector bounds can go past 180, so the angle is also
            // tried plus 360. A sector from 150 to 210 catches a point at -170 as 190.
            float angle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;

            return IsInSection(angle, collider) || IsInSection(angle + 360, collider);
        }

        private static bool IsInSection(float angle, SimpleAngleCollider collider)
        {
            var startAngle = collider.Angle - collider.Size * 0.5f + collider.RotationOffset;
            var endAngle = collider.Angle + collider.Size * 0.5f + collider.RotationOffset;
            return angle >= startAngle && angle <= endAngle;
        }

        public float Angle
        {
            get { return transform.localEulerAngles.z; }
            // Setting rotates the transform by the value around z, adding to its current rotation.
            // The getter reads back the local z angle, which Unity reports in the 0–360 range.
            set { transform.Rotate(new Vector3(0, 0, value)); }
        }

        public float Size { get; set; }
        public float RotationOffset { get; set; }
    }
}
