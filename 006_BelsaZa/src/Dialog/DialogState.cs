/*
 * Sets up the two character portraits, the background and the text for each dialogue line, as
 * shared helpers for the dialog states. DialogPhaseStart and DialogPhaseStartNoTransition first
 * register both speakers through InitSpeaker and InitListener. These write into the
 * controllerPerCharacter and currentCharacters of the DialogStateMachine singleton. The methods
 * then place the characters and show the text once the fade or transitions finish.
 * DialogPhaseCharacterSwap reassigns one portrait slot to a new name in that same shared state.
 * HandleDexterMonologue tints the overlays and the background for monologue lines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ArticyEngine;
using ArticyEngine.Structures;

namespace Dialog
{
    public class DialogState : AbstractState
    {
		
        /// <summary>
        /// Empty here. SubDialogStateMachine calls it with each new line once this state reports
        /// Running.
        /// </summary>
        public virtual void OnUpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
                
        }

		/// <summary>
		/// Returns a fresh two-item list in the order speaker, listener. It is used as the
		/// candidate set when looking for the character to replace.
		/// </summary>
		protected  List<string> GetCharacterList(string speakerName, string listenerName)  
		{
			List<string> list = new List<string>(); 
			list.Add (speakerName); 
			list.Add (listenerName);
			return list;
		}

		/// <summary>
		/// The name held in harryName maps to NORMAL_LEFT. Every other name maps to NORMAL_RIGHT.
		/// </summary>
		protected CHARACTER_VARIATIONS BackVariation(string speakerName)
		{
			return speakerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName ? CHARACTER_VARIATIONS.NORMAL_LEFT : CHARACTER_VARIATIONS.NORMAL_RIGHT;
		}
		
		/// <summary>
		/// Same test as BackVariation, but the harryName character maps to OFF_SCREEN_LEFT. It is
		/// used as the opening pose of the non-speaking side.
		/// </summary>
		protected CHARACTER_VARIATIONS BackVariationStart(string speakerName)
		{
			return speakerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName ? CHARACTER_VARIATIONS.OFF_SCREEN_LEFT :CHARACTER_VARIATIONS.NORMAL_RIGHT;
		}

		#region Common Calls
		
		/// <summary>
		/// The onComplete callback runs only after the text and vignettes are shown, which may be
		/// several transitions later.
		/// </summary>
		protected void DialogPhaseStart(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion, Action onComplete = null)
		{
			// A same-name pair would register the name twice. Clearing the listener avoids that,
			// and HandleDexterMonologue treats the empty listener as a monologue.
			if (speakerName == listenerName)
			{
				Debug.LogError("Speaker and listener are the same person ("+ speakerName+ ")! Fix in data.");
				listenerName = String.Empty;
			}
			
			// With the harryName character speaking, the roles are swapped on registration. The
			// other character goes to the left controller, and the harryName character goes to
			// that left controller's harryCtrl.
			if (speakerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
            {
                InitSpeaker(listenerName);
                InitListener(speakerName);
            }
            else
            {
                InitSpeaker(speakerName);
                InitListener(listenerName);
            }
			
			BaseCharacterCtrl speaker = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName];
			BaseCharacterCtrl listener = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName];
			
			// The background always takes the texture of the speaker's controller.
			MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture =speaker.backgroundTexture;
			
			// Portraits snap in without a transition when GlobalIndex is negative or the same
			// speaker talks again.
			bool characterWithoutTransition = DialogController.GlobalIndex < 0 || MonoSingletonPrefab<DialogStateMachine>.Instance.lastSpeaker == speakerName;

			// Final step of every path: show the speaker's text and vignettes, then call
			// onComplete.
			Action playTextAndVignettes = () =>
			{
				speaker.DisplayText(DialogHelper.GetDialogText(subDialog));
				speaker.DisplayVignettes(subDialog);
				if (onComplete != null)
				{
					onComplete();
				}
			};
			
			Action handleMonologue = () =>
			{
				HandleDexterMonologue(speakerName,listenerName);
				playTextAndVignettes();
			};

			// Places the non-harryName character first, with the third argument as its variation,
			// then the harryName character with the fourth. When the harryName character speaks,
			// the listener gets OFF_SCREEN_LEFT and the speaker gets emotion. When the harryName
			// character listens, the speaker gets emotion and the listener gets NORMAL_RIGHT.
			Action<string, string, CHARACTER_VARIATIONS, CHARACTER_VARIATIONS> makeHarryAppearHack = (string harry, string notHarry, CHARACTER_VARIATIONS harryVar, CHARACTER_VARIATIONS notHarryVar) =>
			{
				var harryChar = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[harry];
				var notHarryChar = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[notHarry];

				// The monologue tint is applied before the harryName character transitions in. The
				// text waits for that transition to complete.
				Action startConversation = () =>
				{
					HandleDexterMonologue(speakerName,listenerName);
					harryChar.SetCharacterWithTransition(harry, DialogHelper.GetSpeakerSymmetric(subDialog), notHarryVar, null, playTextAndVignettes);
				};

				// On the no-transition path the first character snaps in and the sequence
				// continues at once. Otherwise the sequence waits for that character's transition
				// callback.
				if (characterWithoutTransition)
				{
					notHarryChar.SetCharacterNoTransition(notHarry, DialogHelper.GetListenerSymmetric(subDialog), harryVar);
					startConversation();
				}
				else
				{
					notHarryChar.SetCharacterWithTransition(notHarry, DialogHelper.GetListenerSymmetric(subDialog), harryVar, null, startConversation);
				}
			};

            Action handleFadeIn = () =>
            {
                if (MonoSingletonPrefab<DialogSettings>.Instance.harryName == speakerName)
                {
					makeHarryAppearHack(speakerName, listenerName, BackVariationStart(speakerName), emotion);
                }
                else if (MonoSingletonPrefab<DialogSettings>.Instance.harryName == listenerName)
                {
					makeHarryAppearHack(listenerName, speakerName, emotion, BackVariationStart(speakerName));
                }
                else if (characterWithoutTransition)
				{
                    speaker.SetCharacterNoTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
					listener.SetCharacterNoTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariationStart(speakerName));
					handleMonologue();
				}
				else
				{
					// Only the speaker's transition carries the callback. The listener's
					// transition runs alongside it, and the text appears when the speaker
					// finishes.
					speaker.SetCharacterWithTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion, null, handleMonologue);
					listener.SetCharacterWithTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariationStart(speakerName), null, null);
				}
            };
			
            // With no previous speaker, the placement runs right away and the callback is cleared.
            // The instant fade then gets null instead of running the placement a second time.
            if (MonoSingletonPrefab<DialogStateMachine>.Instance.lastSpeaker == null)
            {
                handleFadeIn();
                handleFadeIn = null;
            }
		
			MonoSingletonPrefab<FadeController>.Instance.FadeFromBlackInstant(handleFadeIn);
		}
		
		/// <summary>
		/// Registers and snaps both characters in directly, with no harryName role swap and no
		/// same-name check. The text is shown after a fade from black that lasts fadeTime.
		/// </summary>
		protected void DialogPhaseStartNoTransition(IArticySubDialog subDialog, string speakerName, string listenerName, CHARACTER_VARIATIONS emotion, Action onComplete = null)
		{
			InitSpeaker(speakerName);
			InitListener(listenerName);
			
			BaseCharacterCtrl speaker = MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[speakerName];
			MonoSingletonPrefab<DialogStateMachine>.Instance.background.material.mainTexture =speaker.backgroundTexture;
			speaker.SetCharacterNoTransition(speakerName, DialogHelper.GetSpeakerSymmetric(subDialog), emotion);
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[listenerName].SetCharacterNoTransition(listenerName, DialogHelper.GetListenerSymmetric(subDialog), BackVariationStart(speakerName));

			MonoSingletonPrefab<FadeController>.Instance.FadeFromBlack(MonoSingletonPrefab<DialogSettings>.Instance.fadeTime,
			()=>
			{
				speaker.DisplayText(DialogHelper.GetDialogText(subDialog));
				speaker.DisplayVignettes(subDialog);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
		
		/// <summary>
		/// Adds a controllerPerCharacter entry and a currentCharacters entry for the name. The
		/// harryName character gets rightCharacterController.harryCtrl; any other name gets
		/// leftCharacterController.
		/// </summary>
		protected void InitSpeaker(string speakerName)
		{
			if (speakerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
			{
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(speakerName, MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.harryCtrl);
			}
			else
			{
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(speakerName, MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController);
			}

			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(speakerName);
		}
		
		/// <summary>
		/// Mirror of InitSpeaker. The harryName character gets leftCharacterController.harryCtrl;
		/// any other name gets rightCharacterController.
		/// </summary>
		protected void InitListener(string listenerName)
		{
			if (listenerName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
			{
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(listenerName, MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.harryCtrl);
			}
			else
			{
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(listenerName, MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController);
			}

			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(listenerName);
		}
		
		/// <summary>
		/// Replaces the current character returned first by Extersect against the pair with
		/// newCharacter, and returns the replaced name. Its text and vignettes are hidden before
		/// the slot is reused.
		/// </summary>
		protected string DialogPhaseCharacterSwap(string newCharacter,string otherCharacter)
		{
			string lastCharacterName =MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Extersect(GetCharacterList (newCharacter, otherCharacter)).FirstOrDefault();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName].HideText();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName].HideAndResetVignettes();
			BaseCharacterCtrl controllerUsed = null;
			// Picks the controller for the newcomer. An incoming harryName character uses the
			// harryCtrl of the other character's controller. An outgoing harryName character hands
			// over its HarryCtrl's otherCharacterCtrl. Otherwise the outgoing controller is
			// reused.
			if (newCharacter == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
			{
				controllerUsed =  ( MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[otherCharacter] as CharacterCtrl).harryCtrl;
			}
			else if (lastCharacterName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
				{
					controllerUsed =  ( MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName] as HarryCtrl).otherCharacterCtrl;
				}
			else{
					controllerUsed =  MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName];
				}

			controllerUsed.HideText();
			
			// The remove comes before the add so the name-to-controller map and currentCharacters
			// keep one entry per shown character.
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Remove(lastCharacterName);
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(newCharacter,controllerUsed);
			
			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Remove(lastCharacterName);
			MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(newCharacter);
			
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[newCharacter].HideText();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[otherCharacter].HideText();
			
			return lastCharacterName;
		}
		
		/// <summary>
		/// The tint is on when the harryName character speaks, or when a dexterNames entry speaks
		/// to nobody or to the harryName character. A dexterNames speaker with an empty listener
		/// gets the tint; with any other listener it does not.
		/// </summary>
		protected void HandleDexterMonologue(string speaker, string listener)
		{
			var shouldSetRed = MonoSingletonPrefab<DialogSettings>.Instance.harryName == speaker ||
			                   (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(speaker) &&
			                    (string.IsNullOrEmpty(listener) || MonoSingletonPrefab<DialogSettings>.Instance.harryName == listener));

			Color targetColor = shouldSetRed ? MonoSingletonPrefab<DialogSettings>.Instance.monologueColor : Color.white;
			
			MonoSingletonPrefab<DialogStateMachine>.Instance.leftCharacterController.HandleRedOverlay(shouldSetRed);
			MonoSingletonPrefab<DialogStateMachine>.Instance.rightCharacterController.HandleRedOverlay(shouldSetRed);
			// Fades the background colour to monologueColor or white over characterTweenTime, in
			// parallel with the overlay change.
			DOTween.To(
				() => MonoSingletonPrefab<DialogStateMachine>.Instance.BackgroundRawImage.color, 
				x => MonoSingletonPrefab<DialogStateMachine>.Instance.BackgroundRawImage.color = x,
				targetColor, 
				MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);
		}
		#endregion Common Calls
		
    }

}
