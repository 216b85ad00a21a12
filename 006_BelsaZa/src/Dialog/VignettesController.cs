/*
 * Shows a dialog line's vignettes by sliding pooled UI slots out from the origin, and keeps slots
 * that already show the right vignette. Every slot in vignettesPrefabs sits either in the free
 * pool (avalaibleVignettesPrefabs) or in the on-screen list (currentVignettesPrefabs, with names
 * mirrored in currentVignettes), and the methods below move slots between the two.
 * DisplayVignettes starts a coroutine that first pulls back slots no longer wanted, then tweens
 * new ones in one at a time, while cachedVignettes holds the requested list. OnNext cuts that
 * coroutine short and places the remaining slots at once; canSkip reports whether either is still
 * pending.
 */
using ArticyEngine.Structures;
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using ArticyEngine;

namespace Dialog
{
	/// <summary>
	/// One on-screen vignette slot set in the inspector; name holds the displayed vignette's name,
	/// and Awake overwrites index with the slot's array position.
	/// </summary>
	[Serializable]
	public class Vignette
	{
		public string name;
		public int index;
		public RectTransform position;
		public Text text;
		public RawImage image;
	}

	[Serializable]
	public class DOTweenSettings
	{
		public bool useSafeMode;
		//
		// Summary:
		//     If `True` before a Kill all tweens in the recycle pool will be destroyed instead of reused
		//     (you can use this in case of excessive memory allocation after certain Tweens)
		public bool recycleAllTweens = true;
		//
		// Summary:
		//     Behaviour to use when a specific tween error is called
		public LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
	}

	public class VignettesController : MonoBehaviour
	{
		[SerializeField]
		private Vignette[] vignettesPrefabs;

		[SerializeField]
		private float sideMultiplier;

		private Tween currentTween = null;

		/// <summary>
		/// Holds the requested list only while a display or skip is in progress; canSkip becomes
		/// true once it is cleared.
		/// </summary>
		private List<ArticyEngine.Vignette> cachedVignettes = null;
		private List<string> currentVignettes = new List<string>();
		private List<Vignette> avalaibleVignettesPrefabs = new List<Vignette>();
		private List<Vignette> currentVignettesPrefabs = new List<Vignette>();
		private List<Tween> currentExitTweens = new List<Tween>();

		/// <summary>
		/// Number of requested vignettes already handled, whether kept or tweened in; OnNext
		/// resumes placing from this index.
		/// </summary>
		private int mVignetteIndex = 0;

		/// <summary>
		/// Set by OnNext so that a second skip before the next DisplayVignettes call does nothing.
		/// </summary>
		private bool skipping = false;

		public int VignetteIndex { get { return mVignetteIndex; } }

		public bool canSkip { get { return cachedVignettes == null || cachedVignettes.Count == 0; } }

        private void Awake()
        {
			// Each slot's index records its inspector order, so the pool can later be sorted back
			// into that order and the lowest slot reused first.
			avalaibleVignettesPrefabs = vignettesPrefabs.ToList();
			for (int i = 0; i < vignettesPrefabs.Length; i++)
				vignettesPrefabs[i].index = i;
		}

		private void KillAllTweens()
		{
			if (currentTween != null)
				currentTween.Kill();
			currentTween = null;
			foreach (Tween tween in currentExitTweens)
			{
				if (tween != null)
				{
					tween.Kill();
				}
			}
			currentExitTweens.Clear();
		}

		/// <summary>
		/// Returns every slot to the pool and snaps it to the origin at once, dropping any running
		/// display.
		/// </summary>
		public void ResetVignettes()
		{
			StopAllCoroutines();
			KillAllTweens();
			cachedVignettes = null;
			mVignetteIndex = 0;
			currentVignettes.Clear();
			currentVignettesPrefabs.Clear();
			avalaibleVignettesPrefabs = vignettesPrefabs.ToList();
			foreach (Vignette vignette in vignettesPrefabs)
				vignette.position.anchoredPosition = Vector3.zero;
		}

		public void HideAndResetVignettes()
		{
			StopAllCoroutines();
			KillAllTweens();
			StartCoroutine(HideAndResetVignettesEnum());
		}

		/// <summary>
		/// Unlike ResetVignettes, this tweens every slot back to the origin and clears state only
		/// after vignetteOutTweenTime, so the slots still count as on screen until then.
		/// </summary>
		public IEnumerator HideAndResetVignettesEnum()
		{
			if (currentTween != null)
				currentTween.Kill();
			foreach (Vignette vignette in vignettesPrefabs)
				VignetteExitTween(vignette);

			yield return new WaitForSeconds(MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime);
			
			cachedVignettes = null;
			mVignetteIndex = 0;
			currentVignettes.Clear();
			currentVignettesPrefabs.Clear();
			avalaibleVignettesPrefabs = vignettesPrefabs.ToList();
		}

		private void VignetteExitTween(Vignette vignette)
		{
            currentExitTweens.Add(DOTween.To(() => { return vignette.position.anchoredPosition; },
                                x => vignette.position.anchoredPosition = x, Vector2.zero, MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime)
                                .SetEase(MonoSingletonPrefab<DialogSettings>.Instance.vignettesEaseOutType));
		}

		/// <summary>
		/// Phone and texto dialogs show no vignettes, so those states return before anything is
		/// cached.
		/// </summary>
		public void DisplayVignettes(IArticySubDialog subDialog)
		{
			skipping = false;
			var dialogState = MonoSingletonPrefab<SubDialogStateMachine>.Instance.GetCurrentState();
			if (dialogState == SubDialogStates.PhoneDialog || dialogState == SubDialogStates.TextoDialog)
				return;
			StartCoroutine(DisplayVignettesEnum(subDialog));
		}

		public IEnumerator DisplayVignettesEnum(IArticySubDialog subDialog)
		{
			
			// Caching here keeps canSkip false for the whole coroutine.
			List<ArticyEngine.Vignette> vignettes = cachedVignettes = subDialog.GetVignetteList();
			List<BaseCharacter> characterVignette = subDialog.Vignettes.Deserialize<BaseCharacter>();
			mVignetteIndex = 0;
			
			List<string> newVignettes = vignettes.Select(v => v.Name).ToList<string>();
			bool wait = false;
			// Slots are compared by position: slot i is kept only if its name is contained in the
			// new name at position i. At the first position that fails, or once the new list runs
			// out, that slot and every slot after it are pulled back.
			for (int i = 0; i < currentVignettesPrefabs.Count; i++)
			{
				if (newVignettes.Count == i || !newVignettes[i].Contains(currentVignettesPrefabs[i].name))
				{
					// RemoveAt(i) shifts the next slot into position i, so this loop drains the
					// list from i to its end.
					while (i < currentVignettesPrefabs.Count)
					{
						VignetteExitTween(currentVignettesPrefabs[i]);
						avalaibleVignettesPrefabs.Add(currentVignettesPrefabs[i]);
						currentVignettes.Remove(currentVignettesPrefabs[i].name);
						currentVignettesPrefabs.RemoveAt(i);
					}
					wait = true;
					break;
				}
			}
			if (wait)
			{
				yield return new WaitForSeconds(MonoSingletonPrefab<DialogSettings>.Instance.vignetteOutTweenTime);
				// Sorting by index makes the lowest-numbered free slot the next one filled.
				avalaibleVignettesPrefabs.Sort(delegate (Vignette x, Vignette y) { return Comparer.Default.Compare(x.index, y.index); });
			}
			for (int i = 0; i < vignettes.Count; i++)
			{
				// A vignette already on screen kept its slot above and is only counted.
				if (currentVignettes.Contains(vignettes[i].Name))
				{
					mVignetteIndex += 1;
					continue;
				}
				if (avalaibleVignettesPrefabs.Count == 0)
				{
					Debug.Log("Requested to display more vignettes than exists.");
					break;
				}
				// Without localization the text comes from a property named by position, so the
				// first vignette reads VignetteName1 through reflection.
				if (FlowToolUtils.NoLocale) {
					avalaibleVignettesPrefabs[0].text.text = subDialog.GetType().GetProperty("VignetteName" + (i+1)).GetValue(subDialog, null) as string;
				}
				else
				{
					avalaibleVignettesPrefabs[0].text.text = LocalizationManager.GetLocal(vignettes[i].TechnicalName);
				}
				avalaibleVignettesPrefabs[0].name = vignettes[i].Name;

				avalaibleVignettesPrefabs[0].position.anchoredPosition = Vector3.zero;

				// The texture is looked up by the vignette name with spaces turned to underscores.
				avalaibleVignettesPrefabs[0].image.texture = new SafeTexture2D(vignettes[i].Name.Replace(' ', '_'));

				// characterVignette is indexed alongside vignettes, so both lists need the same
				// length.
				if (!String.IsNullOrEmpty(characterVignette[i].CharacterName))
				{
					avalaibleVignettesPrefabs[0].image.rectTransform.localScale = new Vector3(sideMultiplier, 1f, 1f);
				}

				// Fits the image inside the maximum box while keeping its aspect: a texture at
				// least as wide as it is high gets the maximum width and a proportional height,
				// otherwise the maximum height. For example, a maximum width of 300 and a 150×100
				// texture give 300×200.
				if (avalaibleVignettesPrefabs[0].image.texture.width >= avalaibleVignettesPrefabs[0].image.texture.height)
					avalaibleVignettesPrefabs[0].image.rectTransform.sizeDelta =
						new Vector2(MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxWidth,
									MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxWidth / avalaibleVignettesPrefabs[0].image.texture.width * avalaibleVignettesPrefabs[0].image.texture.height);
				else
					avalaibleVignettesPrefabs[0].image.rectTransform.sizeDelta =
						new Vector2(MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxHeight / avalaibleVignettesPrefabs[0].image.texture.height * avalaibleVignettesPrefabs[0].image.texture.width,
									MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxHeight);

				if (avalaibleVignettesPrefabs[0].image.texture != null)
				{
					// Slides the slot along x by its own width plus vignetteOffset, times
					// sideMultiplier, whose sign sets which side it moves toward.
					currentTween = DOTween.To(() => { return avalaibleVignettesPrefabs[0].position.anchoredPosition; },
									x => avalaibleVignettesPrefabs[0].position.anchoredPosition = x, 
									new Vector2((avalaibleVignettesPrefabs[0].position.sizeDelta.x + MonoSingletonPrefab<DialogSettings>.Instance.vignetteOffset) * sideMultiplier, 0.0f), 
									MonoSingletonPrefab<DialogSettings>.Instance.vignetteInTweenTime)
					.SetEase(MonoSingletonPrefab<DialogSettings>.Instance.vignettesEaseInType)
						.OnKill(() =>
						{
							currentTween = null;
						});
				}
				else
					continue;

				// The slot joins the on-screen list only after its tween time plus one frame, so
				// an OnNext arriving earlier still finds it in the pool and places it again.
				yield return new WaitForSeconds(MonoSingletonPrefab<DialogSettings>.Instance.vignetteInTweenTime);
				yield return null;

				currentVignettesPrefabs.Add(avalaibleVignettesPrefabs[0]);
				currentVignettes.Add(vignettes[i].Name);
				avalaibleVignettesPrefabs.RemoveAt(0);

				mVignetteIndex += 1;
			}
			// Cleared at the end so canSkip becomes true.
			cachedVignettes = null;
		}

		/// <summary>
		/// Maps a vignette type to its localization key, with "Not Set" for any other value.
		/// </summary>
		private string GetLocalizedVignetteType(VignetteTypes type)
        {
			switch (type)
			{
				case VignetteTypes.Indice:
					return "VG_INDICE";
				case VignetteTypes.Proof:
					return "VG_PREUVE";
				case VignetteTypes.Info:
					return "VG_INFO";
				case VignetteTypes.Location:
					return "VG_LIEU";
				case VignetteTypes.Suspect:
					return "VG_SUSPECT";
				case VignetteTypes.Target:
					return "VG_CIBLE";
				case VignetteTypes.Victim:
					return "VG_VICTIME";
				default:
					return "Not Set";
			}
		}

		/// <summary>
		/// Acts only while a display is running and not already skipped; otherwise it returns with
		/// nothing changed.
		/// </summary>
		public void OnNext()
		{
			if (skipping || cachedVignettes == null || cachedVignettes.Count == 0)
				return;
			skipping = true;

			StopAllCoroutines();
			KillAllTweens();
			// Free slots may have been mid-tween, so they go back to the origin before reuse.
			foreach (Vignette avalaibleVignette in avalaibleVignettesPrefabs)
				avalaibleVignette.position.anchoredPosition = Vector3.zero;

			List<string> newVignettes = cachedVignettes.Select(v => v.Name).ToList<string>();

			// Scans on-screen slots from the last one backward; at the first slot found out of
			// place, it and every later slot go back to the pool at the origin with no exit tween.
			for (int i = currentVignettesPrefabs.Count - 1; i >= 0; i--)
			{
				if (newVignettes.Count == i || !newVignettes[i].Contains(currentVignettesPrefabs[i].name))
				{
					Debug.Log(i);
					while (i < currentVignettesPrefabs.Count)
					{
						currentVignettesPrefabs[i].position.anchoredPosition = Vector3.zero;
						avalaibleVignettesPrefabs.Add(currentVignettesPrefabs[i]);
						currentVignettes.Remove(currentVignettesPrefabs[i].name);
						currentVignettesPrefabs.RemoveAt(i);
					}
					break;
				}
			}
			avalaibleVignettesPrefabs.Sort(delegate (Vignette x, Vignette y) { return Comparer.Default.Compare(x.index, y.index); });
			// Places the remaining vignettes from mVignetteIndex on at their final offset with no
			// tween, using the same sizing as the coroutine.
			for (int i = mVignetteIndex; i < cachedVignettes.Count; i++)
			{
				if (avalaibleVignettesPrefabs.Count == 0)
					break;
				if (currentVignettes.Contains(cachedVignettes[i].Name))
					continue;
				
				avalaibleVignettesPrefabs[0].name = cachedVignettes[i].Name;

				avalaibleVignettesPrefabs[0].text.text = LocalizationManager.GetLocal(cachedVignettes[i].TechnicalName);
				avalaibleVignettesPrefabs[0].image.texture = new SafeTexture2D(cachedVignettes[i].Name.Replace(' ', '_'));


				if (avalaibleVignettesPrefabs[0].image.texture.width >= avalaibleVignettesPrefabs[0].image.texture.height)
					avalaibleVignettesPrefabs[0].image.rectTransform.sizeDelta =
						new Vector2(MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxWidth,
									MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxWidth / avalaibleVignettesPrefabs[0].image.texture.width * avalaibleVignettesPrefabs[0].image.texture.height);
				else
					avalaibleVignettesPrefabs[0].image.rectTransform.sizeDelta =
						new Vector2(MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxHeight / avalaibleVignettesPrefabs[0].image.texture.height * avalaibleVignettesPrefabs[0].image.texture.width,
									MonoSingletonPrefab<DialogSettings>.Instance.vignetteMaxHeight);

				if (avalaibleVignettesPrefabs[0].image.texture != null) { 
					avalaibleVignettesPrefabs[0].position.anchoredPosition = (Vector3)new Vector3((avalaibleVignettesPrefabs[0].position.sizeDelta.x + MonoSingletonPrefab<DialogSettings>.Instance.vignetteOffset) * sideMultiplier, 0.0f, 0.0f);
				}
				else
					continue;

				currentVignettes.Add(cachedVignettes[i].Name);
				currentVignettesPrefabs.Add(avalaibleVignettesPrefabs[0]);
				avalaibleVignettesPrefabs.RemoveAt(0);
			}
			// Clearing a frame later keeps canSkip false for the rest of this frame, so a check in
			// the same frame, such as MasksController.OnNext, still sees the skip as pending.
			DelayedActionMonoBehaviourExtension.DelayActionNextFrame(this, () =>
			{
				cachedVignettes = null;
			});
		}
	}
}
