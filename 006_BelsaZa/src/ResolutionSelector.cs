using UnityEngine;
using UnityEngine.UI;

public class ResolutionSelector : MonoBehaviour
{
		public bool mUseRetinaInEditor = false;
		public string mHDSuffix = "-HD";

		public void Awake ()
		{
#if UNITY_EDITOR
				if (!mUseRetinaInEditor) {
						SetStandardAsset ();
						return;
				}
				SetRetinaAsset ();
#elif UNITY_ANDROID
				SetStandardAsset();
#elif UNITY_IOS
				if (Screen.dpi > 0) {
						SetRetinaAsset ();
				} else {			
						SetStandardAsset ();
				}
#endif
		}

		private void SetRetinaAsset ()
		{
				Image[] allUIImages = gameObject.GetComponentsInChildren<Image>();
				foreach (Image myImage in allUIImages) {
						if(myImage.sprite == null)
								continue;
				}
		}

		private void SetStandardAsset ()
		{
		}
				
}
