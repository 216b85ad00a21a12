/*
 * Turns one of two firework objects on and off along with this component, choosing the paying or
 * normal variant from IsPaying. OnDisable reads IsPaying again, so it turns off the object that
 * matches the value at that moment.
 */
using UnityEngine;

public class FireworkSelector : MonoBehaviour 
{
    [SerializeField]
    private GameObject mNormalFirework;

    [SerializeField]
    private GameObject mPayingFirework;

    public bool IsPaying { get; set; }

    public void OnEnable ()
    {
        if (IsPaying)
        {
            mPayingFirework.SetActive(true);
        }
        else
        {
            mNormalFirework.SetActive(true);
        }
    }

    public void OnDisable()
    {
        if (IsPaying)
        {
            mPayingFirework.SetActive(false);
        }
        else
        {
            mNormalFirework.SetActive(false);
        }
    }
}
