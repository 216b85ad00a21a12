/*
 * Keeps the attached GameObject alive across scene loads from Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad (gameObject);
    }
}
