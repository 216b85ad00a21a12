using UnityEngine;

/// <summary>
/// The scale of the particle effect it sits on (1 keeps the authored size); nothing is drawn here.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1f;
}
