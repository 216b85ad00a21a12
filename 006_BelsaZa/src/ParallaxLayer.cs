using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Allows the script to define the parallax effect on a parallax layer, meaning,
/// how much it will displace from its mStartingPosition.
/// </summary>
public class ParallaxLayer : MonoBehaviour
{
    /// <summary>
    /// Depth divided by the camera z sets how far this layer moves relative to the input delta.
    /// </summary>
    [HideInInspector, SerializeField]
    private float mDepth = -1f;

    /// <summary>
    /// if the GameObject does need parallax offset, but it has to move on its local space, add it to this list. Example: settings gear, that is on the top background but needs to move along bottom background.
    /// </summary>
    public List<GameObject> mObjects = new List<GameObject>();

    private float ParralaxFactor
    {
        get
        {
            // Depends on Camera.main and its z position; a camera at z 0 makes this divide by
            // zero.
            return this.mDepth / Camera.main.transform.position.z;
        }
    }

    /// <summary>
    /// Stores where the background is located at application start.
    /// </summary>
    private Vector2 mStartingPosition = Vector3.zero;
    private List<Vector2> mObjectPositions = new List<Vector2>();

    public void Awake()
    {
        // Positions are saved in Awake, so later moves are always offsets from this starting
        // layout.
        this.mStartingPosition = new Vector2(this.transform.position.x, this.transform.position.y);

        for (int i = 0; i < this.mObjects.Count; i++)
        {
            this.mObjectPositions.Add(this.mObjects[i].transform.position);
        }

        PolygonCollider2D polygon = this.GetComponent<PolygonCollider2D>();
        if (polygon)
        {
            // The polygon collider is turned off, so it cannot block input while the layer moves.
            polygon.enabled = false;
        }
    }

    /// <summary>
    /// Displaces this background using the information given from the Parallax script.
    /// </summary>
    public void Move(Vector2 delta, float strength = 1f)
    {
        // Starts from localPosition only to keep its z; x and y are replaced by the offset.
        Vector3 displacement = this.transform.localPosition;
        displacement.x = delta.x * this.ParralaxFactor * strength;
        displacement.y = delta.y * this.ParralaxFactor * strength;

        if (ParallaxBackground.UseLerp)
        {
            // Moves about ten times deltaTime of the way per frame, easing toward the target.
            this.transform.position = Vector3.Lerp(this.transform.position, displacement + (Vector3)this.mStartingPosition, Time.deltaTime * 10);
        }
        else
        {
            this.transform.position = displacement + (Vector3)this.mStartingPosition;
        }

        for (int i = 0; i < this.mObjects.Count; i++)
        {
            // Attached objects always ease in, whatever UseLerp is, and keep their own z.
            var nextPostion = Vector3.Lerp(this.mObjects[i].transform.position, displacement + (Vector3)this.mObjectPositions[i], Time.deltaTime * 10);
            nextPostion.z = this.mObjects[i].transform.position.z;
            this.mObjects[i].transform.position = nextPostion;
        }
    }
}
