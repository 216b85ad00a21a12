/*
 * View contract for the happy hour screen, which plays its popup sound and sets its texts.
 */
using UnityEngine;

namespace BelsaZa
{
	public interface IHappyHourScreenView : IGUIView
	{
		void PlayPopupSound ();

		void SetTexts ();
	}
}
