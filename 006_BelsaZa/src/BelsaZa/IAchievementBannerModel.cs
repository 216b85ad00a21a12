/*
 * Model side of an achievement banner, exposing the sprite to show and a click handler.
 */
using UnityEngine;

namespace BelsaZa
{
	public interface IAchievementBannerModel : IGUIModel
	{
		Sprite AchievementSprite
		{
			get;
		}

		void OnClick();
	}
}
