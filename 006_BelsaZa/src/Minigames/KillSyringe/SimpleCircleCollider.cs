/*
 * Circle colliders with radii set in the inspector. Collision tests overlap on x and y only, and
 * touching counts. GetAlignment gives the unit direction from the second circle to the first.
 */
using UnityEngine;

namespace Minigames.KillSyringe
{
    public class SimpleCircleCollider : MonoBehaviour
    {
        [SerializeField] private float mRadius;

        #region Properties

        public float Radius
        {
            get { return mRadius; }
            set { mRadius = value; }
        }

        #endregion

        #region Static methods

        public static bool Collision(SimpleCircleCollider obj, SimpleCircleCollider other)
        {
            float deltaX = obj.transform.position.x - other.transform.position.x;
            float deltaY = obj.transform.position.y - other.transform.position.y;
            float distance = obj.Radius + other.Radius;
            return (deltaX * deltaX + deltaY * deltaY <= distance * distance);
        }

        public static Vector2 GetAlignment(SimpleCircleCollider obj, SimpleCircleCollider other)
        {
            // Normalises in 3D before z is dropped, so a z difference shortens the returned
            // vector. Equal positions give zero.
            return (obj.transform.position - other.transform.position).normalized;
        }

        #endregion
    }
}
