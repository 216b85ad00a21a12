/*
 * On awake, converts the score anchor and five star anchors into coordinates relative to this
 * object. The coordinates are measured in units of the offset to dimensionCalculator, and callers
 * read them by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using CoreEngine.Loader;

public class RelativeViewPortPositions : MonoSingletonPrefab<RelativeViewPortPositions>
{
    public RectTransform dimensionCalculator;
    public RectTransform scorePosition;
    public List<RectTransform> starsPositions;

    private RectTransform cachedRectTransform;

    private Vector3 dimension;
    private Vector3 origin;
    private List<Vector3> destinations;

    protected override void OnAwake()
    {
        cachedRectTransform = GetComponent<RectTransform>();

        dimension = dimensionCalculator.transform.position - cachedRectTransform.transform.position;

        Vector3 dist = scorePosition.transform.position - cachedRectTransform.transform.position;
        // For example, an offset of (800, 600) to dimensionCalculator and a score offset of (200,
        // 300) give origin (0.25, 0.5).
        float vpX = dist.x / dimension.x;
        float vpY = dist.y / dimension.y;    
        origin = new Vector3(vpX, vpY, 0);

        destinations = new List<Vector3>();
        // starsPositions needs at least five entries, and GetEndVpPos accepts indexes 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            dist = starsPositions[i].transform.position - cachedRectTransform.transform.position;
            vpX = dist.x / dimension.x;
            vpY = dist.y / dimension.y;
            destinations.Add(new Vector3(vpX, vpY, 0));
        }
    }

    public Vector3 GetStartVpPos()
    {
        return origin;
    }

    public Vector3 GetEndVpPos(int starIndex)
    {
        return destinations[starIndex];
    }
}
