/*
 * Exposes one RawImage; the booster carousel sets its texture on its Result object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageHolder : MonoBehaviour {

	public RawImage mImage;

}
