using UnityEngine;

/// <summary>
/// Inherited by all UI Elements.
/// </summary>
public class BaseGUIElement :
    MonoBehaviour
{

}
