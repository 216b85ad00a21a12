/*
 * Holds a fixed anchor position and pinch direction for the pinching-hand tutorial, which its
 * presenter reads once.
 */
namespace BelsaZa
{
	using UnityEngine;

	public sealed class TutorialPinchingHandModel : IGUIModel, ITutorialPinchingHandModel
	{
		public TutorialPinchingHandModel()
		{
			IsPinchingOut = false;
			HandPosition = new Vector2(0.0f, 0.0f);
		}

		public TutorialPinchingHandModel (Vector2 position, bool zoomOut = false)
		{
			HandPosition = position;
			// The flag is inverted: zoomOut true gives IsPinchingOut false, and the default
			// constructor also gives false.
			IsPinchingOut = !zoomOut;
		}

		public bool IsPinchingOut { get; private set; }

		public Vector2 HandPosition { get; private set; }

		public void Dispose () { }
	}

}
