/*
 * View contract that takes a position and a sprite, matching the model's Position and Sprite
 * types, and then initializes.
 */
using UnityEngine;

namespace BelsaZa
{
    public interface IHO_PreviewObjectView : IGUIView
    {
        void SetPosition (Vector3 position);

        void SetSprite (Sprite sprite);

        void Initialize ();
    }
}
