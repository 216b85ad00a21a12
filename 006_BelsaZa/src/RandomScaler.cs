/*
 * Whenever inspector values change in the editor, picks a random particle scale between min and
 * max.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleScaler))]
public class RandomScaler : MonoBehaviour {
    public float min;
    public float max;

    void OnValidate()
    {
        GetComponent<ParticleScaler>().particleScale = Random.Range(min, max);
    }
}
