/*
 * Serializable group of hidden objects with a required ranking; CheckForMissingSprite logs an
 * error naming each object whose SpriteRenderer has no sprite.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HiddenObjectPool {
    public int RequieredRanking;
    public List<HiddenObject> mHiddenObjects = new List<HiddenObject>();

    public void CheckForMissingSprite() {
        foreach (var hiddenObject in mHiddenObjects) {
            if (hiddenObject.Sprite.sprite == null) {
                Debug.LogError("sprite null pour " + hiddenObject.gameObject.name);
            }
        }
    }
}
