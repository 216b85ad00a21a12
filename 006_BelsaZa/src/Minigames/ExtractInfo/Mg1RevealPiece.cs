/*
 * A reveal piece that hides its shadow and check mark at Start, shows them with their flashes when
 * Found is called, and replays its Animation each time IsAvailable is assigned.
 */
using UnityEngine;
using UIFX;
using UnityEngine.UI;


namespace Minigames.ExtractInfo
{


	public class Mg1RevealPiece : MonoBehaviour
	{
		public Image revealPiece;
		public Image shadow;
		public UIFX.Flash checkMarkFlash;
		public UIFX.Flash shadowFlash;
		public UIFX.Flash globalFlash;

		private bool isAvailable=false;

		public bool IsAvailable {
			// Plays the Animation component on every set, even when the value doesn't change.
			set {
				isAvailable = value;
				this.GetComponent<Animation>().Play();
			}get{
				return isAvailable;
			}
		}


		// Use this for initialization
		void Start ()
		{
			shadow.enabled = false;
			checkMarkFlash.gameObject.SetActive(false);

		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}

		public void Found()
		{
			shadow.enabled = true;
			shadowFlash.enabled = true;
			checkMarkFlash.gameObject.SetActive(true);
			checkMarkFlash.enabled = true;
		}
		public void PlayFlash()
		{
			// Disabling first makes the enable a real off-to-on change, so the flash's OnEnable
			// runs even if it was already enabled.
			globalFlash.enabled=false;
			globalFlash.enabled=true;
		}
	}
}
