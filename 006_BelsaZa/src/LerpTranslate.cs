/*
 * Moves this object's world position in a straight line from one point to another over a set time.
 * A new Translate stops the running move before starting its own, so only one move runs at a time.
 * The optional callback runs once the object sits exactly at the destination.
 */
using UnityEngine;
using System;
using System.Collections;

public class LerpTranslate : MonoBehaviour
{
    public void Translate(Vector3 from, Vector3 to, float time)
    {
        Translate(from, to, time, null);
    }

    public void Translate(Vector3 from, Vector3 to, float time, Action onTranslationCompleted)
    {
        if (mTranslateImpl != null)
        {
            StopCoroutine(mTranslateImpl);
        }
        mTranslateImpl = TranslateImpl(from, to, time, onTranslationCompleted);
        StartCoroutine(mTranslateImpl);
    }

    IEnumerator TranslateImpl(Vector3 from, Vector3 to, float time, Action onTranslationCompleted)
    {
        Transform transf = transform;
        float progress = 0f;
        float startTime = Time.time;
        var newPosition = Vector3.zero;

        while (progress < 1.0f)
        {
            // Progress is elapsed time divided by duration, and Lerp clamps values above 1, so the
            // last frame doesn't overshoot. Example: with time 0.5, 0.25 s elapsed puts the object
            // halfway.
            progress = (Time.time - startTime) / time;
			
			newPosition = Vector3.Lerp(from, to, progress);
			
            transf.position = newPosition;
            // Waits one frame.
            yield return new WaitForSeconds(0);
        }
        transf.position = to; //make sure we are at the destination at the end even if subject to floating point imprecision

        if (onTranslationCompleted != null) onTranslationCompleted();
    }

    private IEnumerator mTranslateImpl;
}
