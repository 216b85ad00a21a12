/*
 * A clickable hidden piece that, while IsAvailable is set, reports clicks to its ancestors; it is
 * marked found by showing its white and black frames and enabling the flash, and it can show or
 * hide a hint outline on the white frame.
 */
using UIFX;
using UnityEngine;
using UnityEngine.UI;

namespace Minigames.ExtractInfo
{
	public class Mg1HiddenPiece : MonoBehaviour
	{

		public Image pieceImage;
		public Image frameWhiteImage;
		public Image frameBlackImage;
		public Flash flash;

		private bool isFound;
		
		public bool IsFound {
			get {
				return isFound;
			}
		}
		
		public bool IsAvailable { get; set; }
		
		private void Awake()
		{
			// Both frames stay hidden until Found() or a hint enables them.
			frameWhiteImage.enabled = false;
			frameBlackImage.enabled = false;
		}
		
		public void PieceClick()
		{
			if(IsAvailable)
			{
				// DontRequireReceiver means a click with no ancestor handling clickedPiece is
				// silently dropped.
				SendMessageUpwards("clickedPiece", this,SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public void Found()
		{
			isFound = true;
			frameWhiteImage.enabled = true;
			frameBlackImage.enabled = true;
			flash.enabled = true;
		}

		public void SetHintVisible(bool visible){
			Image outlineImage = frameWhiteImage.GetComponent<Image>();
			outlineImage.enabled = visible;
			if(visible){
				outlineImage.color = new Color(1,1,1,0);
			} else {
				// Hiding restores full alpha, so a later Found() shows the white frame opaque.
				outlineImage.color = new Color(1,1,1,1);
			}
			frameWhiteImage.GetComponent<UISpriteOutline>().enabled = visible;
			frameWhiteImage.GetComponent<Animator>().enabled = visible;
			frameWhiteImage.GetComponent<Animator>().SetBool("Fade",visible);
			frameWhiteImage.GetComponent<ThinOutlineTrigger>().enabled = visible;
		}
	}
}
