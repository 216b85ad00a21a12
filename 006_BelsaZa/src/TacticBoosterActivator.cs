/*
 * Runs a carousel over the children of its container and awards one random tactical booster.
 * SelectRandom resets the state and starts Carousel, which highlights each child in turn for
 * PickedTime until CarouselTime runs out. Choose then picks a random index, places the Result
 * object over that child with the booster's big icon, and TransferTo flies it to the matching
 * booster button, adds one booster to the inventory and raises RandomAnimationCompleted. A child's
 * index also picks the booster button and type: 0 Time, 1 Helper, 2 Multiplier.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using BelsaZa;
using CoreEngine.BundleManager;
using SaveData;

public class TacticBoosterActivator : MonoBehaviour 
{
    public float CarouselTime     = 3f;
    public float PickedTime       = .2f;
    public float flyTime = .7f;
    [SerializeField]
    private GameObject CarouselContainer;
    [SerializeField]
    private GameObject Result;
    [SerializeField]
    private UnityEngine.UI.RawImage[] mIcons;

    /// <summary>
    /// Set by the first Awake; any later instance logs an error but keeps running.
    /// </summary>
    private static TacticBoosterActivator _instance;

    private List<GameObject>                mElements;
    private List<Animator>                  mElementAnimators;

    private int prevSelectedIdx;

    public static TacticBoosterActivator Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// When true, the next pick skips index 0; Carousel clears it after one use.
    /// </summary>
    public static bool ForceRandomForTutorial
    {
        get;
        set;
    }

    /// <summary>
    /// The empty default keeps the invoke in TransferTo from failing when nothing is subscribed.
    /// </summary>
    private Action mRandomAnimationCompleted = () => { };

    public event Action RandomAnimationCompleted
    {
        add
        {
            mRandomAnimationCompleted += value;
        }

        remove
        {
            mRandomAnimationCompleted -= value;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Debug.LogError("Multiple instance of " + this.GetType().ToString() + " not allowed");
        }

        // Created in Awake so they exist before Start fills them.
        mElements               = new List<GameObject>();
        mElementAnimators       = new List<Animator>();
    }

    // Use this for initialization
    void Start () 
    {
        // Hidden until SelectRandom, whose Reset activates it again.
        this.gameObject.SetActive(false);
        
        // Child order sets the element index used for selection, button lookup and booster type.
        for (int i = 0; i < CarouselContainer.transform.childCount; ++i)
        {
            GameObject child = CarouselContainer.transform.GetChild(i).gameObject;
            
            mElements.Add(child);
            mElementAnimators.Add(child.GetComponent<Animator>());
        }
    }

    public void SelectRandom()
    {
        Reset();

        //Re-enable boosters when animation is complete
        HiddenObjectSceneController.HOSceneView.OnTacticalBoosterViewShown += ColorAllBoosters;

        StartCoroutine(Carousel());
    }

    /// <summary>
    /// Cycles the highlight with wraparound. With the defaults (3 s, 0.2 s) it makes about 15
    /// highlights before choosing.
    /// </summary>
    private IEnumerator Carousel()
    {
        float time  = CarouselTime;
        int i       = 0;

        while (time > 0f)
        {
            this.Select(i);
            yield return new WaitForSeconds(PickedTime);
            this.Deselect(i);

            if (++i >= mElements.Count)
            {
                i = 0;
            }

            time -= PickedTime;
        }

        // Random.Range with ints excludes the maximum, so the pick is in [0 or 1, Count − 1].
        this.Choose(UnityEngine.Random.Range(ForceRandomForTutorial ? 1 : 0, mElements.Count));

        ForceRandomForTutorial = false;
    }

    /// <summary>
    /// Waits the delay, shows the element and hides all carousel items. It waits 0.51 s, then
    /// reparents the element under the target and moves it to the target's centre while resizing it
    /// toward the target's size.
    /// </summary>
    private IEnumerator TransferTo(RectTransform element, RectTransform target, int idx, float delay = 0)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        element.gameObject.SetActive(true);

        foreach (Animator anim in this.mElementAnimators)
        {
            anim.SetTrigger("Hidden");
        }

        yield return new WaitForSeconds(.51f);

        element.SetParent(target);
        element.localScale = Vector3.one;
        // Speed is computed once, so the move to zero takes about flyTime; the size uses the same
        // speed.
        float speed = (Vector3.Distance(Vector3.zero, element.localPosition) / flyTime);

        // MoveTowards lands exactly on zero once within one step, so this loop ends.
        while( element.anchoredPosition != Vector2.zero)
        {
            yield return new WaitForEndOfFrame();
            element.anchoredPosition = Vector2.MoveTowards(element.anchoredPosition, Vector2.zero, speed * Time.deltaTime);
            element.sizeDelta = Vector2.MoveTowards(element.sizeDelta, target.sizeDelta, speed * Time.deltaTime);
        }

        element.anchoredPosition = Vector2.zero;
        // The size may still lag behind the position, so it is snapped to the target here.
        element.sizeDelta = target.sizeDelta;
        
        element.gameObject.SetActive(false);

        // The booster is added only after the flight ends.
        this.AddOneTacticBooster(idx);

        if (mRandomAnimationCompleted != null)
        {
            mRandomAnimationCompleted();
        }
    }

    static void ColorAllBoosters()
    {
        // Unsubscribes first, so a later view-shown event doesn't repeat this.
        HiddenObjectSceneController.HOSceneView.OnTacticalBoosterViewShown -= ColorAllBoosters;

        TacticalBoostersView _boostersContainer = HiddenObjectSceneController.HOSceneView.TacticalBoosterView;
        if (_boostersContainer != null)
        {
            _boostersContainer.GreyOutAllBoosters(false);
        }
    }

    private void AddOneTacticBooster(int index)
    {
        // Indices other than 0 to 2 fall back to Time.
        BoosterInventory.TacticalBoosterType type = BoosterInventory.TacticalBoosterType.Time;
        switch (index)
        {
            case 0:
                type = BoosterInventory.TacticalBoosterType.Time;
                break;


            case 1:
                type = BoosterInventory.TacticalBoosterType.Helper;
                break;

            case 2:
                type = BoosterInventory.TacticalBoosterType.Multiplier;
                break;
        }

        TacticalBooster.AddOneBoosterToInventory(type, true);
    }

    private void Select(int idx)
    {
        this.mElementAnimators[idx].SetTrigger("Selected");
    }

    private void Deselect(int idx)
    {
        this.mElementAnimators[idx].SetTrigger("Unselected");
    }

    private void Choose(int idx)
    {
        this.SetIcons(idx);

        this.mElementAnimators[idx].SetTrigger("Choosen");

        // The target button is looked up by the same index as the chosen child.
        var target = (RectTransform)HiddenObjectSceneController.HOSceneView.GetTacticalBoosterButton(idx).transform;
        var tmpElement = (RectTransform)Result.transform;
        // Result takes the chosen child's world position and size so the flight starts from it.
        tmpElement.position = ((RectTransform)mElements[idx].transform).position;
        tmpElement.sizeDelta = ((RectTransform)mElements[idx].transform).sizeDelta;

        StartCoroutine(TransferTo(tmpElement, target, idx, .5f));
    }

    private void SetIcons(int idx)
    {
        string iconName = HiddenObjectSceneController.HOSceneView.GetTacticalBoosterIconName(idx);
        // Swaps the "(Clone)" suffix for "_big" to load the larger version of the booster icon.
        iconName = iconName.Replace("(Clone)", "_big");
        Texture tex = AssetLoader.Instantiate<Texture>(iconName);
        this.mIcons[idx].SetTextureAndKeepRatio(tex);
        Result.GetComponent<ImageHolder>().mImage.SetTextureAndKeepRatio(tex);
    }

    private void Reset()
    {
        Result.SetActive(false);

        // A previous run left Result under a booster button, so it is brought back under this
        // object first.
        Result.transform.SetParent(this.transform);
        Result.transform.localScale = Vector3.one;

        this.gameObject.SetActive(true);

        // Clears triggers left over from a previous run so they don't fire at once.
        foreach (Animator anim in this.mElementAnimators)
        {
            anim.ResetTrigger("Choosen");
            anim.ResetTrigger("Selected");
            anim.ResetTrigger("Unselected");
        }
    }
}
