/*
 * TargetGraphics returns the serialized list itself, so callers' changes alter this component's
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SubPopupFade : MonoBehaviour
{
		[SerializeField]
		private List<Graphic> mGraphics = new List<Graphic> ();
	
		public List<Graphic> TargetGraphics {
				get {
						return mGraphics;
				}
		}
}
