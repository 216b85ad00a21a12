/*
 * Drives the dialog screen through DialogState components, one per DialogStates value, and holds
 * the shared scene objects the states use: the background, the left and right character and
 * vignette controllers, and the dark-side overlay. The states are serialized as two parallel lists
 * and rebuilt into a dictionary after deserialization. Start initializes every state and selects
 * the starting one, and Update and FixedUpdate forward to the current state only while it reports
 * Running. ChangeState runs a coroutine that leaves the old state, waits out Leaving, enters the
 * new state, waits out Entering, then calls back. Initialize sets the backgrounds and side from
 * the dialog data and picks the state, and UpdateDialog then feeds each line to that state.
 */
using System.Collections;
using System.Collections.Generic;
using ArticyEngine;
using ArticyEngine.Structures;
using HeavyDutyInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Dialog
{
    public class DialogStateMachine : MonoSingletonPrefab<DialogStateMachine>, ISerializationCallbackReceiver
    {
        [SerializeField]
        DialogStates startingState;

        /// <summary>
        /// Keys of the state map, paired by index with statesValues, which holds the DialogState
        /// for each key.
        /// </summary>
        [Dictionary("statesValues")]
        public List<DialogStates> states;

        [HideInInspector]
        public List<DialogState> statesValues;

        /// <summary>
        /// Runtime lookup rebuilt from the two lists in OnAfterDeserialize; the lists are the form
        /// Unity actually persists.
        /// </summary>
        private Dictionary<DialogStates, DialogState> statesDictionary;

        protected DialogStates currentStateID;
        protected DialogState currentState;

        [SerializeField]
        private Camera mBackgroundCamera;
        [SerializeField]
        private MeshRenderer _background;
        [SerializeField]
        private RawImage mBackgroundRawImage;
        [SerializeField]
        private GameObject _taskDarkSide;
        [SerializeField]
        private CharacterCtrl _leftCharacterController;
        [SerializeField]
        private CharacterCtrl _rightCharacterController;
        [SerializeField]
        private VignettesController _leftVignettesController;
        [SerializeField]
        private VignettesController _rightVignettesController;
        private string _lastSpeaker;

        public Dictionary<string, BaseCharacterCtrl> controllerPerCharacter = new Dictionary<string, BaseCharacterCtrl>();
        [HideInInspector]
        public List<string> currentCharacters = new List<string>();

        public void OnBeforeSerialize()
        {
            // Flattens the dictionary back into the key and value lists that Unity serializes.
            this.PrepareDictionary(statesDictionary, out states, out statesValues);
        }

        public void OnAfterDeserialize()
        {
            this.InitDictionary(states, statesValues, out statesDictionary);
        }

        private void Start()
        {
            // Every state gets OnInit, including states that are never entered. OnEnter is not
            // called for the starting state here, so with the base AbstractState it stays
            // Initialized, and Update forwards nothing until ChangeState enters a state.
            foreach (DialogState state in statesValues)
                state.OnInit();
            currentStateID = startingState;
            // If startingState has no entry, currentState stays null and nothing is forwarded
            // until ChangeState runs.
            if (statesDictionary.ContainsKey(currentStateID))
                currentState = statesDictionary[startingState];
        }

        private void Update()
        {
            // Only a Running state is updated, so a state still Entering or Leaving during a
            // transition receives no per-frame calls.
            if(currentState != null && currentState.state == AbstractState.State.Running)
                currentState.OnUpdate();
        }
        
        private void FixedUpdate()
        {
            if(currentState != null && currentState.state == AbstractState.State.Running)
                currentState.OnFixedUpdate();
        }

        public void ChangeState(DialogStates nextState, System.Action onTransitionComplete = null)
        {
            StartCoroutine(ChangeStateEnum(nextState, onTransitionComplete));
        }

        private IEnumerator ChangeStateEnum(DialogStates nextState, System.Action onTransitionComplete)
        {
            if (currentState != null)
            {
                currentState.OnLeave();
                // Each state must move itself out of Leaving, and later out of Entering, for these
                // loops to end. The base AbstractState goes straight to Inactive and Running, so
                // in that case no frame is waited.
                while (currentState.state == AbstractState.State.Leaving)
                {
                    yield return null;
                }
            }

            currentStateID = nextState;
            // A nextState with no entry throws KeyNotFoundException from the indexer, after the
            // old state has already been left.
            currentState = statesDictionary[nextState];
            currentState.OnEnter();
            while (currentState.state == AbstractState.State.Entering)
            {
                yield return null;
            }
            // The callback runs only once the new state has left Entering.
            if (onTransitionComplete != null)
                onTransitionComplete();
        }

        public MeshRenderer background
        {
            // Reading this property has a side effect while the background camera is idle. It
            // replaces the render texture with a new one at the current screen size, shows it in
            // the raw image and enables the camera. DisableCamera switches the camera off again at
            // the end of the frame, so each read while idle renders the background into the image
            // once.
            get
            {
                if (!mBackgroundCamera.enabled)
                {
                    // The previous texture is released before it is replaced, so its GPU memory is
                    // freed.
                    if(mBackgroundCamera.targetTexture != null)
                        mBackgroundCamera.targetTexture.Release();
                    mBackgroundCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 0);
                    mBackgroundRawImage.texture = mBackgroundCamera.targetTexture;
                    mBackgroundCamera.enabled = true;
                    StartCoroutine(DisableCamera());
                }
                return _background;
            }
        }

        public RawImage BackgroundRawImage
        {
            get { return mBackgroundRawImage; }
        }

        public GameObject taskDarkSide
        {
            get { return _taskDarkSide; }
        }

        public CharacterCtrl leftCharacterController
        {
            get { return _leftCharacterController; }
        }
        public CharacterCtrl rightCharacterController
        {
            get { return _rightCharacterController; }
        }
        public VignettesController leftVignettesController
        {
            get { return _leftVignettesController;}
        }
        public VignettesController rightVignettesController
        {
            get { return _rightVignettesController;}
        }
        public string lastSpeaker
        {
            get { return _lastSpeaker; }
        }
        public bool isDarkSide
        {
            get;
            private set;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            currentStateID = DialogStates.Invalid;
        }
        
        protected override void OnDestroy()
        {
            // Frees the last render texture created by the background getter.
            if (mBackgroundCamera != null && mBackgroundCamera.targetTexture != null )
                mBackgroundCamera.targetTexture.Release();
            
            base.OnDestroy();
        }

        public void OnEnable()
        {
        }

        public void OnDisable()
        {
        }

        public void Initialize(DialogData dialogData)
        {
            List<string> backgrounds = dialogData.Dialog.GetBackgrounds();
            // Makes sure there are at least two entries so both sides get a name: with no
            // backgrounds, "Nothing" is used twice; with one, it is used for both sides.
            if (backgrounds.Count == 0)
            {
                Debug.LogError($"No backgrounds in Articy data for dialog {dialogData.TaskName}! Something is terribly wrong.");
                backgrounds.Add("Nothing");
            }
            if (backgrounds.Count == 1)
                backgrounds.Add(backgrounds[0]);
            // The left side uses the first background with a "_front" suffix, and the right side
            // uses the second with "_back". The fallback is the plain lowercased name with
            // "interrogation_room" renamed. For example, "Interrogation_Room" loads
            // "interrogation_room_front" and falls back to "police_interrogatory".
            _leftCharacterController.backgroundTexture = new SafeTexture2D(backgrounds[0].ToLower() + "_front", backgrounds[0].ToLower().Replace("interrogation_room", "police_interrogatory"));
            _rightCharacterController.backgroundTexture = new SafeTexture2D(backgrounds[1].ToLower() + "_back", backgrounds[1].ToLower().Replace("interrogation_room", "police_interrogatory"));
            // Any side other than White counts as the dark side and shows the overlay.
            if (dialogData.TaskSide == TaskData.Side.White)
            {
                isDarkSide = false;
                _taskDarkSide.SetActive(false);
            }
            else
            {
                isDarkSide = true;
                _taskDarkSide.SetActive(true);
            }
            // Since inherit is false, only attributes declared on the dialog data's own runtime
            // type are read, and only the first one decides the state.
            object[] attributes = dialogData.GetType().GetCustomAttributes(typeof(AssociatedArticyObjectAttribute), false);
            if (attributes.Length > 0)
            {
                System.Type articyClass = (attributes[0] as AssociatedArticyObjectAttribute).AssociatedType;
                // A type that matches none of these branches leaves the current state unchanged
                // and logs nothing.
                if (articyClass == typeof(BaseDialogue) || articyClass == typeof(BaseDialogueDialogue))
                    ChangeState(DialogStates.Base);
                else if (articyClass == typeof(ExaminationDialog) || articyClass == typeof(ArrestDialog))
                    ChangeState(DialogStates.Interrogation);
                else if (articyClass == typeof(KillDialog) || articyClass == typeof(KillDialogDialogue))
                    ChangeState(DialogStates.Kill);
                else if (articyClass == typeof(MeetingDialog))
                    ChangeState(DialogStates.Briefing);
            }
            else
            {
                Debug.LogError($"No dialog type in Articy data for dialog {dialogData.TaskName}! Something is terribly wrong.");
            }
        }

        public void UpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
        {
            // A missing speaker reuses the previous one, which is still null before the first
            // line.
            if (string.IsNullOrEmpty(speakerName))
            {
                Debug.LogError("No speaker in dialog. Assuming same speaker as last dialog fragment.");
                speakerName = _lastSpeaker;
            }
            currentState.OnUpdateDialog(subDialog, speakerName, listenerName);
            // Stored after forwarding, so the next line that has no speaker falls back to this
            // one.
            _lastSpeaker = speakerName;
        }

        private IEnumerator DisableCamera()
        {
            // Waiting for the end of the frame lets the just-enabled camera render once before it
            // is switched off.
            yield return new WaitForEndOfFrame();
            mBackgroundCamera.enabled = false;
        }

        public void HideTextAndVignettes()
        {
            leftCharacterController.HideText();
            rightCharacterController.HideText();
            leftVignettesController.HideAndResetVignettes();
            rightVignettesController.HideAndResetVignettes();
        }
    }
}
