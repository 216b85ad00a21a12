/*
 * View contract for the HO launch screen, which raises back and launch click events and toggles
 * its buttons.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
	public interface IHoLaunchGUIView : IGUIView
	{
		event Action BackClickedEvent;

		event Action LaunchClickedEvent;

		void SetButtonsActive (bool active);
	}
}
