/*
 * Moves a UI layer back and forth between two anchored points on a sine wave. setParameters must
 * run first, since it fetches the RectTransform and sets the endpoints around the current
 * position. RightToleft swaps the endpoints so such layers move opposite to leftToRight ones. The
 * bothDirection type moves along both axes at once, giving a diagonal path.
 */
using System;
using Minigames.IsolateSubstance;
using UnityEngine;

public class LayerIsolate : MonoBehaviour
{

    public enum Type { leftToRight, RightToleft }


	private float movementTime;
    private Vector2 pos1;
    private Vector3 pos2;
	private RectTransform rectTransofrm;
    public Type type;

    private void FixedUpdate()
    {
        // One full cycle every movementTime seconds, driven by global time; at time zero the layer
        // sits halfway between its endpoints.
        rectTransofrm.anchoredPosition = Vector2.Lerp(pos1, pos2, (Mathf.Sin((1f / movementTime) * 2 * Mathf.PI * Time.time) + 1) / 2);
    }

    /// <summary>
    /// Imposta i parametri per il movement
    /// </summary>
    public void setParameters(float range, float time, IsolateSubstanceMinigame.MovementType movType)
    {
        rectTransofrm = this.gameObject.GetComponent<RectTransform>();

        Vector2 p = rectTransofrm.anchoredPosition;
        pos1 = pos2 = p;
        if (movType == IsolateSubstanceMinigame.MovementType.horizontal || movType == IsolateSubstanceMinigame.MovementType.bothDirection)
        {

            if (type == Type.leftToRight)
            {
                // For range 200 at x 0 the endpoints are -100 and 100.
                pos1.x = p.x - range / 2;
                pos2.x = p.x + range / 2;
            }
            else
            {
                pos2.x = p.x - range / 2;
                pos1.x = p.x + range / 2;

            }
        }
        if (movType == IsolateSubstanceMinigame.MovementType.vertical || movType == IsolateSubstanceMinigame.MovementType.bothDirection)
        {
            if (type == Type.leftToRight)
            {
                pos1.y = p.y - range / 2;
                pos2.y = p.y + range / 2;
            }
            else
            {
                pos2.y = p.y - range / 2;
                pos1.y = p.y + range / 2;

            }
        }
        movementTime = time;
    }
}
