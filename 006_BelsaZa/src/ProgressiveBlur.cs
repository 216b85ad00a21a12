using UnityEngine;

/// <summary>
/// A camera blur effect; the hidden-object scene removes it once the scene is ready. Nothing is
/// drawn here.
/// </summary>
public class ProgressiveBlur : MonoBehaviour
{
}
