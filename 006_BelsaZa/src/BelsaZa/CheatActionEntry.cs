/*
 * One cheat command: a caption, a key binding and the action run for it.
 */
using System;
using UnityEngine;

namespace BelsaZa
{
	public struct CheatActionEntry
	{
		public string mCaption;

		public KeyCode mKeyCode;

		public Action mActionDelegate;
	}
}
