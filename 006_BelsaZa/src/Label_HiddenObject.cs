/*
 * Declares hover, hint setup, scaling and per-frame methods whose bodies are all empty.
 */
using UnityEngine;

public class Label_HiddenObject : MonoBehaviour {

    public void OnHover(bool isOver)
    {
    }

    private void SetupHintSprite()
    {
    }

    private void AdjustScaleForHintBox()
    {
    }

    public void Update()
    {
    }
}
