/*
 * Model contract for the HO launch screen, whose own single member shares to Facebook.
 */
using System;

namespace BelsaZa
{
	public interface IHoLaunchGUIModel : IDisposable, IGUIModel
	{
		void ShareFacebook ();
	}
}
