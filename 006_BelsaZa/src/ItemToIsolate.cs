using Minigames.IsolateSubstance;
using UnityEngine;

/// <summary>
/// Oscillates a drifting item between two points and fades it out once it is found.
/// </summary>
public class ItemToIsolate : MonoBehaviour
{


    public enum ItemType { virus, organic_1, organic_2, organic_3 }
    public ItemType type;

    private bool isFound = false;
    private float movementTime;
    private Vector2 pos1;
    private Vector3 pos2;

    public bool IsFound
    {
        get
        {
            return isFound;
        }

    }
    /// <summary>
    /// se la risposta è stata trovata, imposta it item per la verifica di 
    /// vittoria, e avvia l'animazione di fadeout
    /// </summary>
    public void Found()
    {
        // Set before the fade starts so the win check sees the item as found even while it is
        // still visible.
        isFound = true;
        Animator anim = this.gameObject.GetComponent<Animator>();
        anim.Play("FadeOut");

    }

    private float phase;
    public enum MovementType { leftToRight, RightToleft };
    private RectTransform rectTransofrm;

    private void Start()
    {

        if (rectTransofrm == null)
        {
            rectTransofrm = this.gameObject.GetComponent<RectTransform>();
        }
    }

    public MovementType dirType;

    private void Update()
    {
        // The sine runs from -1 to 1 and (sin+1)/2 maps it to 0..1 as the lerp factor; the phase
        // offset, in degrees, desyncs items that share a period.
        Vector3 vec = Vector2.Lerp(pos1, pos2, (Mathf.Sin((Time.time / movementTime) * 2 + Mathf.Deg2Rad * phase) + 1) / 2);
        rectTransofrm.anchoredPosition = vec;
    }

    /// <summary>
    /// imposta i parametri per il movimento
    /// </summary>
    /// <param name="range">ampiezza da coprire</param>
    /// <param name="time">il tempo di percorrenza</param>
    /// <param name="movType">la tipologia di movimento lungo un piano</param>
    /// <param name="parForPhase">un parametro per indicare lo sfasamento orizzontale della particella</param>
    /// <param name="angle">se il movimento è tra due punti, l' 'oblicità del piano</param>
    public void setParameters(float range, float time, IsolateSubstanceMinigame.MovementType movType, float parForPhase, float angle)
    {
        // Spreads items by start offset: with time 4 and parForPhase 1 the phase is -180 + 90 =
        // -90 degrees.
        phase = -180 + parForPhase / time * 360;
        if (rectTransofrm == null)
        {
            rectTransofrm = this.gameObject.GetComponent<RectTransform>();
        }


        Vector2 p = rectTransofrm.anchoredPosition;
        // Points start at the current anchored position, so any axis not set below stays fixed.
        pos1 = pos2 = p;
        if (movType == IsolateSubstanceMinigame.MovementType.horizontal)
        {
            pos1.x = p.x - range / 2;
            pos2.x = p.x + range / 2;
        }
        if (movType == IsolateSubstanceMinigame.MovementType.vertical)
        {
            pos1.y = p.y - range / 2;
            pos2.y = p.y + range / 2;
        }
        if (movType == IsolateSubstanceMinigame.MovementType.bothDirection)
        {
            // Splits half the range along the angle; at 0 degrees the whole span is horizontal.
            float hspan = (range / 2) * Mathf.Cos(angle * Mathf.Deg2Rad);
            float veraspan = (range / 2) * Mathf.Sin(angle * Mathf.Deg2Rad);
            pos2.x = p.x - hspan;
            pos1.x = p.x + hspan;

            pos2.y = p.y - veraspan;
            pos1.y = p.y + veraspan;
        }
        movementTime = time;
    }
}
