/*
 * Controls one fixed dialog character whose textures are loaded by file name prefix. Transitions
 * are shared with a second CharacterCtrl: when this character is requested, the other controller
 * leaves first and this one enters in its completion callback; for any other character, this one
 * leaves and then forwards the request. Entering and leaving tween the body and emotion colours
 * and slide _harryOrigin between zero and an offset, tracking the position tween in _currentTween
 * so that Leave can stop an entry in progress. Entering also lowers the main playlist, plays a
 * stinger and restores the music later.
 */
namespace Dialog
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using DarkTonic.MasterAudio;
	using System.Collections;
	using System;

	public class HarryCtrl : BaseCharacterCtrl 
	{
		private const string HARRY_NAME = "Harry Morgan";
        private const string HARRY_APP_NAME = "Harry_Morgan";
        private const string HARRY_FILE_NAME = "CH_Harry_Morgan";

		/// <summary>
		/// Moved to zero when on screen and to (_harryPosition, 0) when off screen.
		/// </summary>
		[SerializeField]
        protected RectTransform _harryOrigin = null;
		[SerializeField]
		protected float _harryPosition = 0f;

        /// <summary>
        /// Receives every transition request for a character other than this one.
        /// </summary>
        [SerializeField]
        private CharacterCtrl _otherCharacterCtrl = null;
        public CharacterCtrl otherCharacterCtrl { get { return _otherCharacterCtrl; } }
        
        /// <summary>
        /// Read from the CharacterCtrl on the same GameObject; assignments are ignored.
        /// </summary>
        public override Texture2D backgroundTexture
        {
            get
            {
                return this.GetComponent<CharacterCtrl>().backgroundTexture;
            }
            set { }
        }

        /// <summary>
        /// Always shows HARRY_NAME, whatever name was requested.
        /// </summary>
        public override void DisplayText(string text)
        {
            ResetText();
            _characterName.text = HARRY_NAME;

            // A cheat flag adds the text length, counted without markup, to the name label.
            if (NavigationController.LengthTextCheatIsEnable)
            {
                _characterName.text += " | length : " + TextAnimatorUtils.GetCharacterLengthWithtoutBalise(text);
            }
            
            // On first display the bubble opens with a sound and a rewound animation, and writing
            // starts after one clip length. If the bubble is already open, writing starts at once.
            if (!_textBubble.gameObject.activeSelf)
            {
                MasterAudio.PlaySoundAndForget("Dialog_Bubble_01");
                _textBubble.gameObject.SetActive(true);
                _textBubble[_textBubble.clip.name].speed = 1f;
                _textBubble[_textBubble.clip.name].normalizedTime = 0f;
                _textBubble.Play();
                this.DelayedAction(() => { StartCoroutine(mTextAnimatorUtils.AnimWriteText(_text, text)); }, _textBubble.clip.length);
            }
            else
            {
                StartCoroutine(mTextAnimatorUtils.AnimWriteText(_text, text));
            }

            // mHasFocus becomes true only after the current frame ends, not during this call.
            StartCoroutine(GiveFocus());
        }

        private IEnumerator GiveFocus()
        {
            yield return new WaitForEndOfFrame();
            mHasFocus = true;
        }

        public override void DisplayText(string characterName, string text)
        {
            this.DisplayText(text);
        }

        /// <summary>
        /// characterName is ignored. Textures load only on the first call, while
        /// _characterVariations is empty, so the symmetry chosen then stays in effect.
        /// </summary>
        public override void SetCharacter(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None)
        {
            if(_characterVariations.Count == 0)
            {
                this._characterPositionParser = new CharacterPositionParser(HARRY_FILE_NAME);

                string symmetricPath = string.Empty;
                if(!isSymmetric) {
                    // Non-symmetric sprites take a side suffix: for example, _screenSide 1 gives
                    // HARRY_FILE_NAME + "_Right" + "_Body" for the body.
                    symmetricPath = _screenSide > 0 ? "_Right" : "_Left";
                }

                SafeTexture2D tempBody = new SafeTexture2D(HARRY_FILE_NAME + symmetricPath + CHARACTER_VARIATIONS._Body.ToString());
                SetBody(tempBody, _characterPositionParser.GetCharacterPosition(CHARACTER_VARIATIONS._Body.ToString()));

                // Loads the six variations with enum values 2 to 7, each named like the body and
                // given a second name built for the _Neutral variation.
                for(int i = 2; i < 8; i++)
                {
                    SafeTexture2D tempSafeTexture = new SafeTexture2D(HARRY_FILE_NAME + symmetricPath + ((CHARACTER_VARIATIONS)i).ToString(), HARRY_FILE_NAME + symmetricPath + CHARACTER_VARIATIONS._Neutral.ToString());
                    _characterVariations.Add((CHARACTER_VARIATIONS)i, new CharacterVariation(tempSafeTexture, _characterPositionParser.GetCharacterPosition(((CHARACTER_VARIATIONS)i).ToString())));
                }
            }

            // While no emotion texture is shown, None and _Back are treated as _Neutral.
            if(_emotionGraphic.texture == null) {
                if (emotion == CHARACTER_VARIATIONS.None || emotion == CHARACTER_VARIATIONS._Back)
                {
                    emotion = CHARACTER_VARIATIONS._Neutral;
                }
            }

            // None, _Neutral and _Back leave the current emotion as it is; only the other
            // variations reach SetEmotion.
            if (emotion == CHARACTER_VARIATIONS.None || emotion == CHARACTER_VARIATIONS._Neutral || emotion == CHARACTER_VARIATIONS._Back)
            {
                return;
            }

            SetEmotion(emotion);
        }

        /// <summary>
        /// Snaps straight to the on-screen state with a full-white body, with no tween and no
        /// callback.
        /// </summary>
        public override void SetCharacterNoTransition(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None)
        {
            this.SetCharacter(string.Empty, isSymmetric, emotion);

            _bodyGraphic.color = Color.white;
            _harryOrigin.anchoredPosition = Vector3.zero;
            _currentState = CHARACTER_STATES.InDialogue;
        }

        public override void SetCharacterWithTransition(string characterName, bool isSymmetric, CHARACTER_VARIATIONS emotion = CHARACTER_VARIATIONS.None, System.Action onCompleteLeave = null, System.Action onCompleteEnter = null)
        {
            // When this character is requested, the other controller leaves first, and its
            // completion callback runs onCompleteLeave and then enters this one.
            if(characterName == HARRY_APP_NAME) {
                _otherCharacterCtrl.SetCharacterWithTransition(string.Empty, isSymmetric, CHARACTER_VARIATIONS.None, () => {
                    if(onCompleteLeave != null) {
                        onCompleteLeave();
                    }

                    Enter(emotion, onCompleteEnter);
                });

                return;
            }

            // For any other character, this one leaves first, and the other controller then
            // handles the request with both callbacks.
            Leave( () => {
                _otherCharacterCtrl.SetCharacterWithTransition(characterName, isSymmetric, emotion, onCompleteLeave, onCompleteEnter);
            });
        }

        private void Enter(CHARACTER_VARIATIONS emotion, System.Action onCompleteEnter = null)
        {
            StartCoroutine(EnterCoroutine(emotion, onCompleteEnter));
        }

        /// <summary>
        /// Clearing the emotion texture first makes SetCharacter treat None or _Back as _Neutral.
        /// </summary>
        private IEnumerator EnterCoroutine(CHARACTER_VARIATIONS emotion, System.Action onCompleteEnter)
        {
            this._currentState = CHARACTER_STATES.Entering;

            this._emotionGraphic.texture = null;
            this.SetCharacter(string.Empty, true, emotion);

            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 0.1f, 0.2f);
            MasterAudio.PlaySoundAndForget("Dark_Dialogue_Stinger");
            // DelayedFade is called by name, so renaming it silently stops the music from being
            // restored.
            this.Invoke("DelayedFade", 4.5f);
            // Yields one frame before the tweens start.
            yield return null;

            DOTween.To(() => _bodyGraphic.color, x => _bodyGraphic.color = x, Color.white, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);
            DOTween.To(() => _emotionGraphic.color, x => _emotionGraphic.color = x, Color.white, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);

            // Only the position tween is tracked. OnKill clears _currentTween, so Leave kills only
            // a tween that is still running.
            this._currentTween = DOTween.To(() => _harryOrigin.anchoredPosition, x => _harryOrigin.anchoredPosition = x, Vector2.zero, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime).OnKill(() => {
                _currentTween = null;
            }).OnComplete(() =>
            {
                _currentState = CHARACTER_STATES.InDialogue;
                if(onCompleteEnter != null) {
                    onCompleteEnter();
                }
            });
        }
        
        /// <summary>
        /// Brings the main playlist back to full volume over 4 seconds, after the entry dipped it
        /// to 0.1.
        /// </summary>
        public void DelayedFade()
        {
            AudioSettingsManager.FadePlaylistToVolume("PlaylistController_Main", 1f, 4f);
        }

        public override void Leave(System.Action onComplete = null)
        {
            Debug.Log("Leaving");

            // Killing an entry still in progress keeps its OnComplete from later setting
            // InDialogue or calling onCompleteEnter.
            if(this._currentTween != null) {
                this._currentTween.Kill();
            }

			this._currentState = CHARACTER_STATES.Leaving;

            DOTween.To(() => _bodyGraphic.color, x => _bodyGraphic.color = x, Color.clear, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);
            DOTween.To(() => _emotionGraphic.color, x => _emotionGraphic.color = x, Color.clear, MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime);

			// Slides to the off-screen offset. On completion it marks the character OffScreen,
			// clears the emotion texture and runs onComplete.
			this._currentTween = DOTween.To(() => _harryOrigin.anchoredPosition, x => _harryOrigin.anchoredPosition = x, new Vector2(_harryPosition, 0f), MonoSingletonPrefab<DialogSettings>.Instance.characterTweenTime).OnKill(() => {
                _currentTween = null;
            }).OnComplete(() =>
            {
                _currentState = CHARACTER_STATES.OffScreen;
                this._emotionGraphic.texture = null;
                if (onComplete != null)
				{
                    onComplete();
                }
            });
        }

        /// <summary>
        /// Requires SetCharacter to have loaded the variations first, because the dictionary
        /// indexer throws for a missing key.
        /// </summary>
        public override void SetEmotion(CHARACTER_VARIATIONS emotion)
        {
            _emotionGraphic.gameObject.SetActive(true);
            this.SetEmotion(_characterVariations[emotion], emotion);
        }
	}
}
