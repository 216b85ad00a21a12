/*
 * Wraps a whole Texture2D in a sprite with a centered pivot, returning null for a null texture.
 */
using UnityEngine;

public static class TextureExtensions
{
    public static Sprite CreateSprite(this Texture2D self)
    {
        if (self == null)
            return null;

        return Sprite.Create(
            self,
            new Rect(0, 0, self.width, self.height),
            new Vector2(0.5f, 0.5f)
        );
    }
}
