using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Moves the travelers of the trail on its object every frame.
	/// </summary>
	public class UpdateTrailParticleOverTime : MonoBehaviour
	{
		private void Update()
		{
			TrailParticle trail = GetComponent<TrailParticle>();
			if (trail != null)
			{
				trail.MoveTravelers(Time.deltaTime);
			}
		}
	}
}
