/*
 * Shows one dialog portrait and moves it with DOTween. It builds a table of textures and offsets
 * for the chosen character and switches the body and emotion layers. Names listed in
 * DialogSettings.dexterNames also get arm, pupil and red overlay layers. SetCharacter does all
 * loading and layer switching; SetCharacterNoTransition, ResetDexter and the two-phase transition
 * each place _thisTransform and then call it. State shared across calls lives in
 * _currentCharacter, _characterVariations, armType and _currentTween, and Leave kills any running
 * _currentTween before starting its own slide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Access;
using Access.Base;
using ArticyEngine;
using CoreEngine.BundleManager;

namespace Dialog
{
	public class CharacterCtrl : BaseCharacterCtrl
	{
		/// <summary>
		/// These three layer pairs are only filled and shown for names in dexterNames; each
		/// RectTransform gets its size and offset from the texture and parser entry loaded for it.
		/// </summary>
		[SerializeField] private RectTransform _eyesPosition = null;
		[SerializeField] private RawImage _eyesGraphic = null;
		[SerializeField] private RectTransform _armPosition = null;
		[SerializeField] private RawImage _armGraphic = null;
		[SerializeField] private RectTransform _redPosition = null;
		[SerializeField] private RawImage _redOverlay = null;
		[SerializeField] private HarryCtrl _harryCtrl = null;
		/// <summary>
		/// Records which arm texture is loaded so that SetCharacter reloads the arm only when the
		/// phone or texto substate no longer matches; None for every other character.
		/// </summary>
		private DEXTER_ARM_TYPE armType;
		/// <summary>
		/// Anchored offsets used while the sub-dialog state is PhoneDialog or TextoDialog: the 16:9
		/// value for the Big_16x9 and Big_16x10 profiles, the 4:3 value for every other profile.
		/// </summary>
		Vector2 PhoneDialogOffset4_3 = new Vector2(-525, 0);
		Vector2 PhoneDialogOffset16_9 = new Vector2(-750, 0);
		public HarryCtrl harryCtrl { get{return _harryCtrl;} }

		#region override functions

		/// <summary>
		/// Attributes the text to whichever character is current.
		/// </summary>
		public override void DisplayText ( string text )
		{
			DisplayText( currentCharacter, text );
		}

		public override void DisplayText(string characterName, string text)
		{
			ResetText();
			// Every name in dexterNames shows the same label "Dexter"; any other name is looked up
			// in CharNameMapping.
			if (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(characterName))
			{

				_characterName.text = "Dexter";
			}
			else 
			{
				_characterName.text = MonoSingletonPrefab<DialogController>.Instance.CharNameMapping[characterName];
			}
			// When the length cheat is on, the label also shows the value returned by
			// TextAnimatorUtils.GetCharacterLengthWithtoutBalise for the text.
			if (NavigationController.LengthTextCheatIsEnable) {
				_characterName.text = _characterName.text + " | length : " + TextAnimatorUtils.GetCharacterLengthWithtoutBalise(text);
			}

			// If the bubble is hidden, it plays the open sound and animation, and writing starts
			// only after clip.length seconds. If the bubble is already open, writing starts at
			// once.
			if(!_textBubble.gameObject.activeSelf)
			{
				MasterAudio.PlaySoundAndForget("Dialog_Bubble_01");
				_textBubble.gameObject.SetActive(true);
				// Resetting speed and normalizedTime makes the clip play forward from its first
				// frame, whatever state the last playback left it in.
				_textBubble[_textBubble.clip.name].speed = 1;
				_textBubble[_textBubble.clip.name].normalizedTime = 0;
				_textBubble.Play();
				this.DelayedAction(()=>
					{
						StartCoroutine(mTextAnimatorUtils.AnimWriteText(_text, text ));
					}, _textBubble.clip.length);
			}
			else
			{
				StartCoroutine(mTextAnimatorUtils.AnimWriteText(_text, text ));
			}

			StartCoroutine(GiveFocus());
		}

		/// <summary>
		/// mHasFocus turns true only at the end of the frame in which the text was started, not
		/// during it.
		/// </summary>
		IEnumerator GiveFocus (  )
		{
			yield return new WaitForEndOfFrame();
			mHasFocus = true;
		}
		
		/// <summary>
		/// While the overlay is active in the hierarchy, its alpha tweens to 1 or 0 over
		/// characterTweenTime. While it is inactive, a hide sets alpha 0 at once, and a show does
		/// nothing.
		/// </summary>
		public void HandleRedOverlay(bool display)
		{
			float targetAlpha = display ? 1: 0;
			if (_redOverlay.gameObject.activeInHierarchy)
			{
				DOTween.To(()=> _redOverlay.color, x=> _redOverlay.color = x, new Color(1f, 1f, 1f, targetAlpha), MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);
			}
			else if(!display)
			{
				_redOverlay.color = new Color(1f, 1f, 1f, 0);
			}
		}

		public override void SetCharacter(string characterName, bool isSymmetric,CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None)
        {
			// Spaces become underscores to match asset names, so "Dexter Morgan" is keyed as
			// "Dexter_Morgan".
			characterName = characterName.Replace(' ', '_');
			// The variation table is rebuilt only when the name changes. Calling again with the
			// same name skips straight to the emotion and layer handling below.
			if ( _currentCharacter != characterName )
			{
				_currentCharacter = characterName;
				// An empty name hides all five layer positions and returns with _currentCharacter
				// left empty.
				if(string.IsNullOrEmpty(characterName))
				{
					_bodyPosition.gameObject.SetActive(false);
					_emotionPosition.gameObject.SetActive(false);
					_armPosition.gameObject.SetActive(false);
					_eyesPosition.gameObject.SetActive(false);
					_redPosition.gameObject.SetActive(false);

					return;
				}

				_characterPositionParser = new CharacterPositionParser("CH_" + _currentCharacter);

				_characterVariations.Clear();

				string variationModifier = string.Empty;

				// For an asymmetric character the side suffix is "_Right" when _screenSide is
				// positive and "_Left" otherwise. Body textures never take the suffix.
				if(!isSymmetric)
				{
					variationModifier = _screenSide > 0 ? "_Right" : "_Left";
				}

				// Loads the enum values cast from 0 to 7. For example, the name Dexter_Morgan on
				// the left side with _Neutral loads "CH_Dexter_Morgan_Left_Neutral". The second
				// name passed to SafeTexture2D is built from DialogSettings.defaultName for _Body
				// and _Neutral, and from this character's _Neutral name for the other values.
				for (int i = 0; i < 8; i++)
				{
					if ((CHARACTER_VARIATIONS)i == CHARACTER_VARIATIONS._Body)
					{
						_characterVariations.Add(
							(CHARACTER_VARIATIONS)i,
							new CharacterVariation(
								(Texture2D)new SafeTexture2D(
									"CH_" + _currentCharacter + ((CHARACTER_VARIATIONS)i).ToString(),
									MonoSingletonPrefab<DialogSettings>.Instance.defaultName + ((CHARACTER_VARIATIONS)i).ToString()),
								_characterPositionParser.GetCharacterPosition(((CHARACTER_VARIATIONS)i).ToString())));
					}
					else if ((CHARACTER_VARIATIONS)i == CHARACTER_VARIATIONS._Neutral)
					{
						_characterVariations.Add(
							(CHARACTER_VARIATIONS)i,
							new CharacterVariation(
								(Texture2D)new SafeTexture2D(
									"CH_" + _currentCharacter + variationModifier + ((CHARACTER_VARIATIONS)i).ToString(),
									MonoSingletonPrefab<DialogSettings>.Instance.defaultName + variationModifier + ((CHARACTER_VARIATIONS)i).ToString()),
								_characterPositionParser.GetCharacterPosition(variationModifier + ((CHARACTER_VARIATIONS)i).ToString())));
					}
					else
					{
						_characterVariations.Add(
							(CHARACTER_VARIATIONS)i,
							new CharacterVariation(
								(Texture2D)new SafeTexture2D(
									"CH_"  + _currentCharacter + variationModifier + ((CHARACTER_VARIATIONS)i).ToString(),
									"CH_" + _currentCharacter + variationModifier + CHARACTER_VARIATIONS._Neutral.ToString()),
								_characterPositionParser.GetCharacterPosition(variationModifier + ((CHARACTER_VARIATIONS)i).ToString())));
					}	
				}
				// Characters in dexterNames also get _Red and _Pupils entries and an arm from
				// SetDexterArm. The pupil and overlay layers are then sized and placed from those
				// entries.
				if(MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(characterName))
				{
					_characterVariations.Add(
						CHARACTER_VARIATIONS._Red,
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_"  + _currentCharacter + CHARACTER_VARIATIONS._Red.ToString()),
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Red.ToString())));
					_characterVariations.Add(
						CHARACTER_VARIATIONS._Pupils,
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Pupils.ToString()),
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Pupils.ToString())));

					SetDexterArm();
					
					_eyesGraphic.gameObject.SetActive(true);
					_eyesGraphic.texture = _characterVariations[CHARACTER_VARIATIONS._Pupils].texture;
					// Sizes are doubled when the profile is not high resolution, so a 100x80
					// texture becomes 200x160. The parser's y offset is negated to give
					// anchoredPosition.
					_eyesPosition.sizeDelta = new Vector2(_eyesGraphic.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2),_eyesGraphic.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
					_eyesPosition.anchoredPosition = new Vector2(_characterVariations[CHARACTER_VARIATIONS._Pupils].position.x, -_characterVariations[CHARACTER_VARIATIONS._Pupils].position.y);

					_redOverlay.gameObject.SetActive(true);
					// The overlay starts fully transparent; HandleRedOverlay fades it in later.
					_redOverlay.color = new Color(1f, 1f, 1f, 0);
					_redOverlay.texture = _characterVariations[CHARACTER_VARIATIONS._Red].texture;
					_redPosition.sizeDelta = new Vector2(_redOverlay.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2),_redOverlay.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
					_redPosition.anchoredPosition = new Vector2(_characterVariations[CHARACTER_VARIATIONS._Red].position.x, -_characterVariations[CHARACTER_VARIATIONS._Red].position.y);
				}
				else
                {
					// For any other character, armType is reset to None and the extra layers are
					// hidden, so a later switch to a dexterNames character always reloads its arm.
					armType = DEXTER_ARM_TYPE.None;
					_armGraphic.gameObject.SetActive(false);
					_eyesGraphic.gameObject.SetActive(false);
					_redOverlay.gameObject.SetActive(false);
				}
			}

			// This is reached with an empty name only when the previous name was already empty,
			// because a changed empty name returned above.
			if(string.IsNullOrEmpty(characterName))
			{
				_bodyPosition.gameObject.SetActive(false);
				_emotionPosition.gameObject.SetActive(false);
				return;
			}
			else
			{
				if(_currentEmotion != emotion)
				{
					_currentEmotion = emotion;
				}
				if(!_bodyPosition.gameObject.activeSelf)
				{
					_bodyPosition.gameObject.SetActive(true);
				}
				// Detects a substate change since the arm was last loaded. For example, with
				// armType Normal and the phone state now active, Phone differs from Normal and the
				// arm is reloaded.
				if (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(characterName))
                {
					DEXTER_ARM_TYPE curArmType;

					if (PhoneDialogState.Instance.isActiveState)
						curArmType = DEXTER_ARM_TYPE.Phone;
					else if (TextoDialogState.Instance.isActiveState)
                        curArmType = DEXTER_ARM_TYPE.Texto;
                    else 
						curArmType = DEXTER_ARM_TYPE.Normal;
					
					if (curArmType != armType)
						SetDexterArm();
				}
				// None keeps the portrait facing front. If no emotion texture has been shown yet,
				// it falls back to the _Neutral variation; otherwise only the body and None are
				// passed to Set.
				if(_currentEmotion == CHARACTER_VARIATIONS.None)
				{
					IsBack = false;

					transform.GetComponent<RectTransform>().SetSiblingIndex(1);
					if(!_emotionPosition.gameObject.activeSelf)
					{
						_emotionPosition.gameObject.SetActive(true);
					}
					_bodyGraphic.rectTransform.localScale = Vector3.one;
					if (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(characterName))
					{
						_armGraphic.gameObject.SetActive(true);
						_eyesGraphic.gameObject.SetActive(true);
						_redOverlay.gameObject.SetActive(true);
					}
					if (_emotionGraphic.texture == null)
                    {
						Set(_characterVariations[CHARACTER_VARIATIONS._Body], _characterVariations[CHARACTER_VARIATIONS._Neutral], CHARACTER_VARIATIONS._Neutral);
                    }
					else
                    {
						Set(_characterVariations[CHARACTER_VARIATIONS._Body], _currentEmotion);
					}
				}
				else if(_currentEmotion == CHARACTER_VARIATIONS._Back)
				{
					// _Back mirrors the body with an x scale of -1, moves the parent to sibling
					// index 3, hides the extra layers and the emotion layer, and clears the
					// emotion texture.
					IsBack = true;

					transform.parent.GetComponent<RectTransform>().SetSiblingIndex(3);
					_bodyGraphic.rectTransform.localScale = new Vector3(-1,1,1);
					_eyesGraphic.gameObject.SetActive(false);
					_armGraphic.gameObject.SetActive(false);
					_redOverlay.gameObject.SetActive(false);
					Set(_characterVariations[CHARACTER_VARIATIONS._Back], _currentEmotion);
					_emotionPosition.gameObject.SetActive(false);
					_emotionGraphic.texture = null;
				}
				else
				{
					// Any other emotion is looked up directly in _characterVariations. Only the
					// keys loaded above, 0 to 7 plus _Red and _Pupils for dexterNames characters,
					// are present.
					IsBack = false;

					transform.parent.GetComponent<RectTransform>().SetSiblingIndex(1);
					if(!_emotionPosition.gameObject.activeSelf)
					{
						_emotionPosition.gameObject.SetActive(true);
					}
					_bodyGraphic.rectTransform.localScale = Vector3.one;
					if (MonoSingletonPrefab<DialogSettings>.Instance.dexterNames.Contains(characterName))
					{
						_eyesGraphic.gameObject.SetActive(true);
						_armGraphic.gameObject.SetActive(true);
						_redOverlay.gameObject.SetActive(true);
					}
					Set(_characterVariations[CHARACTER_VARIATIONS._Body], _characterVariations[_currentEmotion], _currentEmotion);	
				}
			}
		}

        /// <summary>
        /// Picks Phone first, then Texto, otherwise Normal. Phone and Texto also reset the red
        /// overlay to transparent. Each variant is stored under the single key _Arm, so all later
        /// lookups use _Arm whichever texture is loaded.
        /// </summary>
        private void SetDexterArm()
        {
            if (PhoneDialogState.Instance.isActiveState)
            {
                armType = DEXTER_ARM_TYPE.Phone;
                _redOverlay.color = new Color(1f, 1f, 1f, 0);
                if (_characterVariations.ContainsKey(CHARACTER_VARIATIONS._Arm))
                    _characterVariations[CHARACTER_VARIATIONS._Arm] = 
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm_Phone.ToString()),
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm_Phone.ToString()));
                else
                    _characterVariations.Add(CHARACTER_VARIATIONS._Arm,
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm_Phone.ToString()), 
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm_Phone.ToString())));
            }
            else if (TextoDialogState.Instance.isActiveState)
            {
                armType = DEXTER_ARM_TYPE.Texto;
                _redOverlay.color = new Color(1f, 1f, 1f, 0);
                if (_characterVariations.ContainsKey(CHARACTER_VARIATIONS._Arm))
                    _characterVariations[CHARACTER_VARIATIONS._Arm] = 
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm_Texto.ToString()), 
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm_Texto.ToString()));
                else
                    _characterVariations.Add(CHARACTER_VARIATIONS._Arm, 
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm_Texto.ToString()), 
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm_Texto.ToString())));
            }
            else
            {
                armType = DEXTER_ARM_TYPE.Normal;
                if (_characterVariations.ContainsKey(CHARACTER_VARIATIONS._Arm))
                    _characterVariations[CHARACTER_VARIATIONS._Arm] = 
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm.ToString()), 
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm.ToString()));
                else
                    _characterVariations.Add(CHARACTER_VARIATIONS._Arm,
						new CharacterVariation(
							(Texture2D)new SafeTexture2D("CH_" + _currentCharacter + CHARACTER_VARIATIONS._Arm.ToString()), 
							_characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Arm.ToString())));
            }
            _armGraphic.gameObject.SetActive(true);
            _armGraphic.texture = _characterVariations[CHARACTER_VARIATIONS._Arm].texture;
            // Uses the same scaling as the other layers: double size off high resolution, y offset
            // negated.
            _armPosition.sizeDelta = new Vector2(_armGraphic.texture.width * (ProfileConfigHelper.IsHiResolution() ? 1 : 2), _armGraphic.texture.height * (ProfileConfigHelper.IsHiResolution() ? 1 : 2));
            _armPosition.anchoredPosition = new Vector2(_characterVariations[CHARACTER_VARIATIONS._Arm].position.x, -_characterVariations[CHARACTER_VARIATIONS._Arm].position.y);
        }

        /// <summary>
        /// Places the portrait at its final offset at once, with no tween, then applies the
        /// character and marks it InDialogue.
        /// </summary>
        public override void SetCharacterNoTransition( string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None )
		{
			SubDialogStates state = MonoSingletonPrefab<SubDialogStateMachine>.Instance.GetCurrentState();
			if (state == SubDialogStates.PhoneDialog || state == SubDialogStates.TextoDialog)
                {
				if (ScreenProfileHelper.ScreenProfile() == ScreenProfileHelper.Profile.Big_16x9 || ScreenProfileHelper.ScreenProfile() == ScreenProfileHelper.Profile.Big_16x10)
				{
					_thisTransform.anchoredPosition = PhoneDialogOffset16_9;
				}
				else
				{
					_thisTransform.anchoredPosition = PhoneDialogOffset4_3;
				}
			}
			else
            {
				_thisTransform.anchoredPosition = Vector2.zero;
			}

			SetCharacter( characterName, isSymmetric, emotion );
			_currentState = CHARACTER_STATES.InDialogue;
		}

		/// <summary>
		/// Always centres at zero, whatever the sub-dialog state, unlike SetCharacterNoTransition.
		/// </summary>
		void ResetDexterToCenter(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None)
		{
			_thisTransform.anchoredPosition = Vector2.zero;

			SetCharacter(characterName, isSymmetric, emotion);
			_currentState = CHARACTER_STATES.InDialogue;
		}

		/// <summary>
		/// If the next sub-dialog has any listeners, the portrait is cleared. Otherwise
		/// Dark_Passenger or Dexter_Morgan is shown centred and neutral, depending on isDarkSide.
		/// </summary>
		public void ResetDexter()
		{
			IArticySubDialog curSubDialog = MonoSingletonPrefab<DialogController>.Instance.PeekNextSubdialog();
			IReferenceList listeners = curSubDialog != null ? curSubDialog.Listeners.List : null;
			if (curSubDialog != null && listeners != null && listeners.Count > 0)
			{
				SetCharacter(string.Empty, true, CHARACTER_VARIATIONS.None);
			}
			else
			{
				if(MonoSingletonPrefab<DialogStateMachine>.Instance.isDarkSide)
				{
					ResetDexterToCenter("Dark_Passenger", true, CHARACTER_VARIATIONS._Neutral);
				}
				else
				{
					ResetDexterToCenter("Dexter_Morgan", true, CHARACTER_VARIATIONS._Neutral);
				}
			}
		}

		/// <summary>
		/// If the same character is already set, it returns without calling either callback.
		/// Otherwise it leaves first and jumps off-screen to x = _screenSide * maxScreenWidth / 2,
		/// so a side of -1 with a width of 2048 gives -1024. Only then does phase two start,
		/// followed by onCompleteLeave.
		/// </summary>
		public override void SetCharacterWithTransition(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None, System.Action onCompleteLeave = null, System.Action onCompleteEnter = null)
		{

			if(!string.IsNullOrEmpty(_currentCharacter) )
			{
				if(_currentCharacter == characterName)
				{
					return;
				}
				Leave(()=>
				{
					_thisTransform.anchoredPosition = new Vector3(_screenSide * (MonoSingletonPrefab<DialogSettings>.Instance.maxScreenWidth/2), 0.0f, 0.0f);
					SetCharacterWithTransitionPhaseTwo( characterName, isSymmetric, emotion, onCompleteEnter );

					if(onCompleteLeave != null)
					{
						onCompleteLeave();
					}
				});
			}
			else
			{
				// With no current character there is nothing to slide out, so onCompleteLeave runs
				// before the portrait is placed and phase two begins.
				if(onCompleteLeave != null)
				{
					onCompleteLeave();
				}
				_thisTransform.anchoredPosition = new Vector3(_screenSide * (MonoSingletonPrefab<DialogSettings>.Instance.maxScreenWidth/2), 0.0f, 0.0f);
				SetCharacterWithTransitionPhaseTwo( characterName, isSymmetric, emotion, onCompleteEnter );
			}
		}

		void SetCharacterWithTransitionPhaseTwo(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None, System.Action onCompleteEnter = null)
		{
			StartCoroutine(SetCharacterWithTransitionPhaseTwoCoroutine(characterName, isSymmetric, emotion, onCompleteEnter));
		}

		/// <summary>
		/// Applies the character first. An empty name stops here, with no tween and no
		/// onCompleteEnter. The target offset follows the same substate and profile rule as
		/// SetCharacterNoTransition.
		/// </summary>
		private IEnumerator SetCharacterWithTransitionPhaseTwoCoroutine(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion, System.Action onCompleteEnter)
		{
			SetCharacter( characterName, isSymmetric, emotion );

			if(string.IsNullOrEmpty(characterName))
			{
				yield break;
			}					
			_currentState = CHARACTER_STATES.Entering;

			Vector2 goToPosition;
			SubDialogStates state = MonoSingletonPrefab<SubDialogStateMachine>.Instance.GetCurrentState();
			if (state == SubDialogStates.PhoneDialog || state == SubDialogStates.TextoDialog)
			{
				if (ScreenProfileHelper.ScreenProfile() == ScreenProfileHelper.Profile.Big_16x9 || ScreenProfileHelper.ScreenProfile() == ScreenProfileHelper.Profile.Big_16x10)
				{
					goToPosition = PhoneDialogOffset16_9;

				}
				else
				{
					goToPosition = PhoneDialogOffset4_3;

				}

			}
			else
			{
				goToPosition = Vector3.zero;
			}

			#region wait
			// The slide-in tween starts one frame after SetCharacter ran.
			yield return null;
			#endregion

            #region 'New DoTween code'
            // OnKill clears _currentTween so Leave can tell whether a slide is running. OnComplete
            // marks the portrait InDialogue before calling onCompleteEnter.
            _currentTween = DOTween.To(() => _thisTransform.anchoredPosition, x => _thisTransform.anchoredPosition = x, goToPosition, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime)
                .OnKill(() => _currentTween = null)
                .OnComplete(() =>
                    {
                        _currentState = CHARACTER_STATES.InDialogue;

				        if(onCompleteEnter != null)
				        {
					        onCompleteEnter();
				        }
                    });
            #endregion 'New DoTween code'
        }
		
		/// <summary>
		/// None clears and hides the emotion layer. Any other value must already be a key in
		/// _characterVariations before it is passed to the base overload.
		/// </summary>
		public override void SetEmotion( CHARACTER_VARIATIONS emotion )
		{
			if ( emotion == CHARACTER_VARIATIONS.None )
			{
				_emotionGraphic.texture = null;
				_emotionGraphic.gameObject.SetActive( false );
				return;
			}
			
			SetEmotion( _characterVariations[ emotion ], emotion );
		}

		
		public override void Leave(System.Action onComplete = null)
		{

            #region 'New DoTween code'
            // Stops any running slide so two tweens never drive anchoredPosition at once; its
            // OnKill nulls the field before it is reassigned.
            if (_currentTween != null)
            {
                _currentTween.Kill();
            }
            _currentState = CHARACTER_STATES.Leaving;
            // Slides to the same off-screen x used as the entry start, over
            // characterLeaveTweenTime instead of characterTweenTime.
            _currentTween = DOTween.To(() => _thisTransform.anchoredPosition, x => _thisTransform.anchoredPosition = x, new Vector2(_screenSide * (MonoSingletonPrefab<DialogSettings>.Instance.maxScreenWidth/2), 0.0f), MonoSingletonPrefab<DialogSettings>.Instance.characterLeaveTweenTime)
                .OnKill(() => _currentTween = null)
                .OnComplete(() =>
                    {
                        // Clearing the name makes the next SetCharacter rebuild the variations,
                        // even for the same character.
                        _currentCharacter = string.Empty;
                        _currentState = CHARACTER_STATES.OffScreen;
                        #endregion 'New DoTween code'

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    });
		}
	    /// <summary>
	    /// Which arm texture is loaded for a dexterNames character; None means no arm is loaded.
	    /// </summary>
	    private enum DEXTER_ARM_TYPE
        {
            None,
            Normal,
            Phone,
            Texto
        }
		#endregion
	}
}
