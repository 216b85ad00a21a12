/*
 * Cheat toggle: a caption and key, a getter for the current state, and a delegate that takes the
 * new bool.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
	public struct CheatToggleEntry
	{
		public string mCaption;

		public KeyCode mKeyCode;

		public Func<bool> mGetCurrentValueDelegate;

		public Action<bool> mToggleDelegate;
	}
}
