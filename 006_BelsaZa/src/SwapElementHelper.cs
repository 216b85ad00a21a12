/*
 * Animates a swap hint. The object travels along a curved path to a target local position, leaving
 * a trail of star objects under a container, then calls the supplied callback and later removes
 * itself and the stars. The coroutines run PlayHelper, MoveHelper, CreateStar, EndHelper and
 * DestroyHelper in that order.
 */
using Taldavex;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FenteRa.Analytics;
using System.Xml.Serialization;
using PlayMaker;
using DarkTonic.MasterAudio;
using DOTweenFast;
using BelsaZa;

public class SwapElementHelper : MonoBehaviour
{

    [SerializeField] private Image mHand1;
    [SerializeField] private Image mHand2;
    [SerializeField] private GameObject mSwapHelperPathElement;

    /// <summary>
    /// Callbacks are added with +=, so each PlayHelper call on the same instance adds one more
    /// handler.
    /// </summary>
    private System.Action<Vector3> mOnSwapEnd = null;
    private Vector3 mToPos = Vector3.zero;
    private List<GameObject> mStars;

    private GameObject container;

    // Use this for initialization
    void Start()
    {
        mStars = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {}

    /// <summary>
    /// Swaps the two hand images and starts the path from this object's current local position.
    /// </summary>
    public void PlayHelper(Vector3 toPos, GameObject container, Action<Vector3> onSwapEnd)
    {
        mToPos = toPos;

        mOnSwapEnd += onSwapEnd;

        this.container = container;

        // hand 1 disappears and star appears
        mHand1.enabled = false;
        mHand2.enabled = true;
        StartCoroutine(MoveHelper(this.gameObject.transform.localPosition, toPos));
    }

    IEnumerator MoveHelper(Vector3 initialPosition, Vector3 destination)
    {
        float length = 1f;
        float time = 0f;
        int curve = 200;
        float intervalForStar = 50;
        float pathCounter = 0;

        // n is the unit perpendicular of the travel direction. For p = (100, 0) it is (0, 1), so
        // the control point sits 200 units above the midpoint.
        Vector3 p = destination - initialPosition;
        Vector2 n = new Vector2(-p.y / Mathf.Sqrt(p.x * p.x + p.y * p.y), p.x / Mathf.Sqrt(p.x * p.x + p.y * p.y));

        // time grows by deltaTime / length, so with a length of 1 the trip takes about one second
        // of accumulated frame time.
        while (time < 1f)
        {
            Vector3 prevPos = this.gameObject.transform.localPosition;
            this.gameObject.transform.localPosition = (Vector3)Bezier.Bezier2D(initialPosition, Vector2.Lerp(initialPosition, destination, 0.5f) + n * curve, destination, time);

            // increment time here
            time += Time.deltaTime / length;
            pathCounter += Vector3.Distance(prevPos, this.gameObject.transform.localPosition);

            // A star drops every 50 units of path; the counter resets to zero instead of carrying
            // the excess.
            if (pathCounter >= intervalForStar)
            {
                CreateStar(this.gameObject.transform.localPosition);
                pathCounter = 0;
            }

            // wait one physics frame (no need to be exact with time)
            yield return new WaitForFixedUpdate();
        }
        // Snaps onto the exact end point, since the loop can stop short of time 1.
        this.gameObject.transform.localPosition = (Vector3)Bezier.Bezier2D(initialPosition, Vector2.Lerp(initialPosition, destination, 0.5f) + n * curve, destination, 1f);

        EndHelper();

        yield return 0;
    }

    private void CreateStar(Vector3 pos)
    {
        GameObject star = Instantiate(mSwapHelperPathElement, Vector3.zero, Quaternion.identity) as GameObject;
        // The helper's local position is reused as the star's local position under container.
        // SetAsFirstSibling puts the star first among its siblings, so the UI draws it behind
        // them.
        star.transform.SetParent(container.transform);
        star.transform.localPosition = pos;
        star.SetActive(true);
        star.transform.SetAsFirstSibling();

        mStars.Add(star);

        StartCoroutine(StarScaleUp(0.3f, star));
    }

    IEnumerator StarScaleUp(float delay, GameObject star)
    {
        yield return new WaitForSeconds(delay);
        star.gameObject.GetComponent<Animation>().Play("SwapHelperPathElement");
    }

    private void EndHelper()
    {
        //star disappears and hand appears
        mHand1.enabled = true;
        mHand2.enabled = false;

        // populate items that should only appear after helper animation ends.
        if (mOnSwapEnd != null)
            mOnSwapEnd(mToPos);

        StartCoroutine(DestroyHelper(0.5f));
    }

    IEnumerator DestroyHelper(float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < mStars.Count; i++)
        {
            mStars[i].GetComponent<Animation>().Play("SwapHelperPathScaleDown");
        }
        // Waits for the length of the scale-down clip, taken from the first star, before
        // destroying this object and every star.
        yield return new WaitForSeconds(mStars[0].GetComponent<Animation>()["SwapHelperPathScaleDown"].length);
        Destroy(this.gameObject);
        for (int i = 0; i < mStars.Count; i++)
            Destroy(mStars[i]);
    }
}
