/*
 * Fades a UI graphic to a target alpha and slides its RectTransform by a fixed offset, both after
 * a shared delay scaled by speedMultiplier. Initialization pulls the object back by movement and
 * can make it transparent, either once in Awake or, with delayInitialization, on the first
 * OnEnable or whenever forceReset is set. OnEnable then tweens the position to the current
 * position plus movement, which undoes the pull-back. Both tweens turn the component off when they
 * finish.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeAndMove : AbstractAnimation {
    public bool delayInitialization;
    public float delay;

    public bool initiallyTransparent;
    public float fadeTime;
    public float fadeTo;

    public bool firstMovement;
    public float moveTime;
    public Vector2 movement;
    
    private Graphic graphic;
    private RectTransform cachedRectTransform;

    private bool doonce = false;
    public bool forceReset = false;

	void Awake () {
        graphic = gameObject.GetComponent<Graphic>();
        cachedRectTransform = gameObject.GetComponent<RectTransform>();

        if (!delayInitialization)
        {
            if (firstMovement)
                cachedRectTransform.anchoredPosition -= movement;
            if (initiallyTransparent && graphic != null)
                graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0f);
        }
    }

    void OnEnable()
    {
        if (delayInitialization)
        {
            // forceReset is read only inside this branch, so it has an effect only with
            // delayInitialization. It is cleared here so that the next enable does not subtract
            // movement a second time.
            if (!doonce || forceReset)
            {
                doonce = true;
                forceReset = false;
                if (firstMovement)
                    cachedRectTransform.anchoredPosition -= movement;
                if (initiallyTransparent && graphic != null)
                    graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0f);
            }
        }
        
        if (graphic != null)
        {
            DOTween.To(() => graphic.color, x => graphic.color = x, new Color(graphic.color.r, graphic.color.g, graphic.color.b, fadeTo), fadeTime * speedMultiplier).SetDelay(delay * speedMultiplier).OnComplete(() => { enabled = false; });
        }
        DOTween.To(() => cachedRectTransform.anchoredPosition, x => cachedRectTransform.anchoredPosition = x, cachedRectTransform.anchoredPosition + movement, moveTime * speedMultiplier).SetDelay(delay * speedMultiplier).OnComplete(() => { enabled = false; });
    }
}
