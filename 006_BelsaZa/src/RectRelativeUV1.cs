using UnityEngine;

/// <summary>
/// A UI mesh effect that gives the graphic's vertices a second UV set relative to its rect, read by
/// the highlight materials. Tutorials switch it off while an outline material takes over. Nothing is
/// drawn here.
/// </summary>
public class RectRelativeUV1 : MonoBehaviour
{
}
