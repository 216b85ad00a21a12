namespace UIFX
{
	/// <summary>
	/// A trail whose travelers start hidden and still; UpdateTrailParticleOverTime moves them.
	/// </summary>
	public class TrailParticleDelayed : TrailParticle
	{
		protected override bool IsDelayed
		{
			get { return true; }
		}
	}
}
