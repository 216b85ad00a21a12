/*
 * View contract for an achievement banner, set up through Init with the sprite to display.
 */
using UnityEngine;

namespace BelsaZa
{
	public interface IAchievementBannerView : IGUIView
	{
		void Init(Sprite achievementSprite);
	}
}
