/*
 * Drives a two-character dialog in which the speaker is set with the _Back variation and the
 * listener with an emotion. OnUpdateDialog maps the emotion text, then picks a phase from which
 * names are already keys in the state machine's controllerPerCharacter map. An empty map starts a
 * new pair; both names known keeps the layout; both unknown clears the maps under a fade and
 * restarts; a single unknown name swaps in a new speaker or listener. controllerPerCharacter and
 * currentCharacters belong to DialogStateMachine and are added to and cleared together.
 */
using System;
using ArticyEngine;
using BelsaZa;
using UnityEngine;
using Texture = UnityEngine.Texture;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using Access.Interop.Native;
using ArticyEngine.Structures;
using DG.Tweening;
using Taldavex.Promise;

namespace Dialog
{
	public class SubDialogBackState : DialogState
	{
		public SubDialogBackState() : base()
		{
        }
        
        public override void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
		{
			CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS._Neutral;
			string variation = DialogHelper.GetEmotion(subDialog);

			if (variation == "Angry")
			{
				emotion = CHARACTER_VARIATIONS._Angry;
			}
			else if (variation == "Happy")
			{
				emotion = CHARACTER_VARIATIONS._Happy;
			}
			else if (variation == "Wondering")
			{
				emotion = CHARACTER_VARIATIONS._Wondering;
			}
			else if (variation == "Surprised")
			{
				emotion = CHARACTER_VARIATIONS._Surprised;
			}
			else if (variation == "Sad")
			{
				emotion = CHARACTER_VARIATIONS._Sad;
			}

			// The empty-map test comes first, so the known/unknown checks below run only on a
			// populated map.
			if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count == 0)
			{
				//Dialog Phase 0 - init both characters
				BackDialogPhaseStart(subDialog, speakerName, listenerName, emotion);
			}
			else if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName) && MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
			{
				//Dialog Phase 1 - normal conversation, stay as is
				DialogPhaseNormal(subDialog, speakerName, listenerName, emotion);
			}
			else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName) && !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
			{
				//Dialog Phase 2 - both characters changed this shouldn't really happen...
				Debug.LogError("Both characters changed during the same dialog fragment. This shouldn't happen. Treating as a new dialog.");
				// Both collections are cleared only once the screen is black; BackDialogPhaseStart
				// then fades back in.
				MonoSingletonPrefab<FadeController>.Instance.FadeToBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
				     {
   
				         MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Clear();
				         MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Clear();
				         BackDialogPhaseStart(subDialog, speakerName, listenerName, emotion);
				     }
				);

			}
			else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName))
			{
				//Dialog Phase 3 - Speaker changed
				DialogPhaseChangeSpeaker(subDialog, speakerName, listenerName, emotion);
			}
			else if (!MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
			{
				//Dialog Phase 4 - Listener changed
				DialogPhaseChangeListener(subDialog, speakerName, listenerName, emotion);
			}
		}
        
		protected void BackDialogPhaseStart(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion, System.Action onComplete = null)
		{
			// The speaker always takes the left controller and the listener the right; when both
			// names match, the listener becomes the empty string so the two map keys differ.
			if (speakerName == listenerName)
			{
				Debug.LogError("Speaker and listener are the same person ("+ speakerName+ ")! Fix in data.");
				listenerName = String.Empty;
			}

			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(speakerName, MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController);
			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(speakerName);
            
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(listenerName, MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController);
			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(listenerName);


			// The background comes from the speaker's controller, which is the left one here.
			MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].backgroundTexture;

			// After the fade both characters transition; text and onComplete wait for the
			// speaker's transition, while the listener's has no completion callback.
			MonoSingletonPrefab<FadeController>.Instance.FadeFromBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime, () =>
			{
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacterWithTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), CHARACTER_VARIATIONS._Back, null, () =>
 					{
					MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));

					onComplete?.Invoke();

				});

				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacterWithTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), emotion, null);
			});
		}
        
		/// <summary>
		/// No transitions: the listener is re-posed with the new emotion and its text hidden, the
		/// speaker's text is shown, and vignettes go on the listener's controller.
		/// </summary>
		private void DialogPhaseNormal(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
		{
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacter(listenerName, DialogHelper.GetListenerSymmetric(subDialog), emotion);
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].HideText();

			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].DisplayVignettes(subDialog);
		}

		/// <summary>
		/// An empty speaker or one equal to harryName is logged and skipped, leaving the screen as
		/// it was.
		/// </summary>
		private void DialogPhaseChangeSpeaker(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
		{
			if (string.IsNullOrEmpty(speakerName))
			{
				Debug.LogError("No speaker in conversation! Something is wrong.");
			}
			else if (speakerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
			{
				Debug.LogError("Trying to set Harry as speaker in a Back Dialog phase. Harry cannot be used in a Back Dialog.");
			}
			else
			{
				// The new speaker name is passed first; the lookups below need speakerName to be
				// mapped once the swap returns.
				DialogPhaseCharacterSwap(speakerName, listenerName);

				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].HideAndResetVignettes();

				// The two lambdas are callbacks of the speaker's transition: the first re-poses
				// the listener, the second shows the speaker's text and the listener's vignettes.
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].SetCharacterWithTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), CHARACTER_VARIATIONS._Back, () =>
					MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacter(listenerName, DialogHelper.GetListenerSymmetric(subDialog), emotion), () =>
					{
						MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
						MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].DisplayVignettes(subDialog);
					});
			}
		}

		/// <summary>
		/// A listener equal to harryName is logged and skipped; otherwise only the listener
		/// transitions, and text and vignettes wait for its completion callback.
		/// </summary>
		private void DialogPhaseChangeListener(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion)
		{
			if (listenerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
			{
				Debug.LogError("Trying to set Harry as listener in a Back Dialog phase. Harry cannot be used in a Back Dialog.");
			}
			else
			{
				// Argument order is reversed relative to the speaker case, with the new listener
				// name first.
				DialogPhaseCharacterSwap(listenerName, speakerName);

				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacterWithTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), emotion, null, 
					() =>
					{
						MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName].DisplayText(DialogHelper.GetDialogText(subDialog));
						MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].DisplayVignettes(subDialog);
					});
			}
       }
	}   
}
