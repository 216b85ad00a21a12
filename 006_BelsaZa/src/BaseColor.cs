/*
 * On each enable, copies the color field onto every UI Graphic attached to this GameObject.
 */
using UnityEngine;

public class BaseColor : MonoBehaviour 
{
    public Color color;

    void OnEnable()
    {
        var graphics = GetComponents<UnityEngine.UI.Graphic>();

        foreach (var graphic in graphics)
        {
            graphic.color = this.color;
        }
    }
}
