using System.Collections.Generic;
using UnityEngine;

namespace UIFX
{
	/// <summary>
	/// Sends travelers round the contour of its object, each at its own speed. Each traveler gets its
	/// own copy of its object, made under the trail when the travelers are set.
	/// </summary>
	public class TrailParticle : BaseContourFX
	{
		public class Traveler
		{
			public GameObject mTraveler;
			public float mSpeed;
			/// <summary>
			/// True: mSpeed counts laps per second; false: world units per second.
			/// </summary>
			public bool mIsUnitLapPerSecond = true;

			public GameObject TravelerInstance { get; internal set; }

			/// <summary>
			/// Where it stands on the contour: 0 at the first point, 1 after a full lap.
			/// </summary>
			internal float mLapPosition;

			/// <summary>
			/// The point of the trail's contour at lapPosition (0 to 1, wrapping); the trail's own
			/// position when it has no contour.
			/// </summary>
			public Vector3 InterpolatePosition(TrailParticle trail, float lapPosition)
			{
				List<Vector3> contour = trail.GetContour();
				float perimeter = Perimeter(contour);
				if (perimeter <= 0f)
				{
					return contour.Count > 0 ? contour[0] : trail.transform.position;
				}

				float distance = Mathf.Repeat(lapPosition, 1f) * perimeter;
				for (int i = 0; i < contour.Count; i++)
				{
					Vector3 from = contour[i];
					Vector3 to = contour[(i + 1) % contour.Count];
					float side = Vector3.Distance(from, to);
					if (distance <= side && side > 0f)
					{
						return Vector3.Lerp(from, to, distance / side);
					}
					distance -= side;
				}
				return contour[0];
			}

			internal void Advance(TrailParticle trail, float deltaTime)
			{
				float step = mSpeed * deltaTime;
				if (!mIsUnitLapPerSecond)
				{
					float perimeter = Perimeter(trail.GetContour());
					step = perimeter > 0f ? step / perimeter : 0f;
				}
				mLapPosition = Mathf.Repeat(mLapPosition + step, 1f);

				if (TravelerInstance != null)
				{
					TravelerInstance.transform.position = InterpolatePosition(trail, mLapPosition);
				}
			}

			private static float Perimeter(List<Vector3> contour)
			{
				float perimeter = 0f;
				for (int i = 0; i < contour.Count; i++)
				{
					perimeter += Vector3.Distance(contour[i], contour[(i + 1) % contour.Count]);
				}
				return perimeter;
			}
		}

		private List<Traveler> mTravelers = new List<Traveler>();

		public List<Traveler> Travelers
		{
			get { return mTravelers; }
			set
			{
				mTravelers = value ?? new List<Traveler>();
				foreach (Traveler traveler in mTravelers)
				{
					if (traveler.mTraveler == null)
					{
						continue;
					}
					traveler.TravelerInstance = Instantiate(traveler.mTraveler, transform);
					traveler.TravelerInstance.transform.position = traveler.InterpolatePosition(this, traveler.mLapPosition);
					traveler.TravelerInstance.SetActive(!IsDelayed);
				}
			}
		}

		/// <summary>
		/// A delayed trail keeps its travelers hidden and still until something moves it.
		/// </summary>
		protected virtual bool IsDelayed
		{
			get { return false; }
		}

		protected virtual void Update()
		{
			if (!IsDelayed)
			{
				MoveTravelers(Time.deltaTime);
			}
		}

		public void MoveTravelers(float deltaTime)
		{
			foreach (Traveler traveler in mTravelers)
			{
				traveler.Advance(this, deltaTime);
			}
		}
	}
}
