/*
 * Chooses which dialog state handles each incoming dialogue fragment and passes the fragment on
 * once that state runs. States live in a dictionary, flattened into the states and statesValues
 * lists for Unity serialization and rebuilt after load. A state change is a coroutine: it waits
 * for the old state to finish leaving and the new one to finish entering. UpdateDialog runs a
 * separate coroutine that waits for a Running state before calling OnUpdateDialog. Text and phone
 * fragments whose speakers are not on screen first swap a character out. The new line is then
 * re-dispatched.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ArticyEngine;

namespace Dialog
{
	public class SubDialogStateMachine : MonoSingletonPrefab<SubDialogStateMachine>, ISerializationCallbackReceiver
	{
		#region Variables
		// the initial state of the machine
		[SerializeField] private SubDialogStates startingState;
		
		// every state the machine can be in, the key is the name
		[HeavyDutyInspector.Dictionary("statesValues")] public List<SubDialogStates> states;

		// bringing serialization into play
		[HideInInspector] public List<DialogState> statesValues;
		/// <summary>
		/// Lookup built from states and statesValues. The two lists are paired by position.
		/// </summary>
		private Dictionary<SubDialogStates, DialogState> statesDictionary;
		
		// the current state and id't
		protected SubDialogStates currentStateID;
		protected DialogState currentState;
		#endregion Variables

		#region Initialization
		/// <summary>
		/// Writes the dictionary back into the two serialized lists through PrepareDictionary
		/// before Unity saves them.
		/// </summary>
		public void OnBeforeSerialize()
		{
			PrepareDictionary(statesDictionary, out states, out statesValues);
		}
		
		/// <summary>
		/// Rebuilds the dictionary from the two lists through InitDictionary after Unity loads
		/// them.
		/// </summary>
		public void OnAfterDeserialize()
		{
			InitDictionary(states, statesValues, out statesDictionary);
		}
		
        /// <summary>
        /// Calls OnInit on every stored state. The starting state then becomes current without
        /// OnEnter, and only if the dictionary has it.
        /// </summary>
        void Start()
		{
			foreach (var i in statesValues)
			{
				i.OnInit();
			}
			
			currentStateID = startingState;
			if (statesDictionary.ContainsKey(currentStateID))
			{
				currentState = statesDictionary[startingState];
			}
		}
		#endregion Initialization

		#region Unity Calls

		/// <summary>
		/// States receive frame updates only while Running, so nothing ticks during entering or
		/// leaving.
		/// </summary>
		void Update()
		{
			if(currentState != null && currentState.state == AbstractState.State.Running)
				currentState.OnUpdate();
		}

		void FixedUpdate()
		{
			if(currentState != null && currentState.state == AbstractState.State.Running)
				currentState.OnFixedUpdate();
		}

		#endregion Unity Calls

		#region State Change
		public void ChangeState(SubDialogStates nextState, Action onTransitionComplete = null)
		{
			StartCoroutine(ChangeStateEnum(nextState, onTransitionComplete));	
		}
		
		/// <summary>
		/// Order matters: the old state's OnLeave runs, the coroutine waits while it reports
		/// Leaving, then the new state is entered. The callback fires only after the new state
		/// stops reporting Entering.
		/// </summary>
		private IEnumerator ChangeStateEnum(SubDialogStates nextState, Action onTransitionComplete)
		{
			if (currentState != null)
			{
				currentState.OnLeave();
				while (currentState.state == AbstractState.State.Leaving)
				{
					yield return null;
				}
			}

			currentStateID = nextState;
			// The dictionary indexer throws if nextState has no entry.
			currentState = statesDictionary[nextState];
			currentState.OnEnter();

			while (currentState.state == AbstractState.State.Entering)
			{
				yield return null;
			}

			if (onTransitionComplete != null)
			{
				onTransitionComplete();
			}
		}
		#endregion State Change

		/// <summary>
		/// Starts as Invalid until Start sets the starting state.
		/// </summary>
		protected override void OnAwake()
		{
			base.OnAwake();
			currentStateID = SubDialogStates.Invalid;
		}

		public SubDialogStates GetCurrentState()
		{
			return currentStateID;
		}

		/// <summary>
		/// Chooses the state from the runtime type of the fragment. Unknown types log an error and
		/// fall back to SubDialog.
		/// </summary>
		public void UpdateDialog(IArticySubDialog subDialog, string speakerName, string listenerName)
		{
			SubDialogStates nextStateId = SubDialogStates.Invalid;

			if (subDialog is ArticyEngine.Structures.TextoDialogueFragment)
			{
				// When characters are already shown and the speaker is not among them, a shown
				// character leaves first. UpdateDialog is then re-run from that leave callback, so
				// this call ends here.
				if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count > 0 &&
				    !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName))
				{
					RemoveCharacterBeforePhoneTexto(subDialog,speakerName,listenerName,speakerName,listenerName);
					return;
				}

				if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count > 0 &&
				    !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
				{
					RemoveCharacterBeforePhoneTexto(subDialog,speakerName,listenerName,listenerName, speakerName);
					return;
				}

				nextStateId = SubDialogStates.TextoDialog;
				
				
			}
			else if(subDialog is ArticyEngine.Structures.PhoneCallDialogueFragment)
			{
				if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count > 0 &&
				    !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(speakerName))
				{
					
					RemoveCharacterBeforePhoneTexto(subDialog,speakerName,listenerName,speakerName,listenerName);
					return;
				}

				if (MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Count > 0 &&
				    !MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.ContainsKey(listenerName))
				{
					RemoveCharacterBeforePhoneTexto(subDialog,speakerName,listenerName,listenerName, speakerName);
					return;
				}
				
				nextStateId = SubDialogStates.PhoneDialog;				
			}
			else if (subDialog is ArticyEngine.Structures.SubDialogDialogueFragment || subDialog is ArticyEngine.Structures.DialogueFragment)
 			{
 				nextStateId = SubDialogStates.SubDialog;
			}
			else if (subDialog is ArticyEngine.Structures.SubDialogBackDialogueFragment )
			{
				nextStateId = SubDialogStates.SubDialogBack;
			}
			else
			{
				Debug.LogError(string.Format("Sub Dialog type {0} not recognized!!! Using basic SubDialogState instead.", subDialog.GetType().ToString()));
				nextStateId = SubDialogStates.SubDialog;
			}

			// The state changes only when the type differs. Either way the line is queued for
			// delivery.
			if (nextStateId != currentStateID)
			{
				ChangeState(nextStateId);
			}
			StartCoroutine(UpdateDialogEnum(subDialog, speakerName, listenerName));
		}
		
		/// <summary>
		/// Polls each frame until a current state exists and reports Running, then hands it the
		/// line.
		/// </summary>
		public IEnumerator UpdateDialogEnum(IArticySubDialog subDialog, string speakerName, string listenerName)
		{
			while(currentState == null || currentState.state != AbstractState.State.Running)
			{
				yield return null;
			}
			currentState.OnUpdateDialog(subDialog, speakerName, listenerName);
		}
		
		/// <summary>
		/// Like DialogPhaseCharacterSwap, but the reassignment waits for the outgoing controller's
		/// Leave callback. The target is the current character returned first by Extersect against
		/// newCharacter and otherCharacter.
		/// </summary>
		protected void RemoveCharacterBeforePhoneTexto(IArticySubDialog subDialog, string speakerName,string listenerName,string newCharacter, string otherCharacter)
		{
			string lastCharacterName =MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Extersect(GetCharacterList (newCharacter, otherCharacter)).FirstOrDefault();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName].HideAndResetVignettes();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName].HideText();
			MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName].Leave(() =>  
		    {
				BaseCharacterCtrl controllerUsed = null;
				// An outgoing harryName character hands over its HarryCtrl's otherCharacterCtrl.
				// Any other name keeps its own controller for newCharacter.
				if (lastCharacterName == MonoSingletonPrefab<DialogSettings>.Instance.harryName)
				{
					controllerUsed =  ( MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName] as HarryCtrl).otherCharacterCtrl;
				}
				else{
					controllerUsed =  MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter[lastCharacterName];
				}
				
				controllerUsed.HideText();
				
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Remove(lastCharacterName);
				MonoSingletonPrefab<DialogStateMachine>.Instance.controllerPerCharacter.Add(newCharacter,controllerUsed);
				
				MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Remove(lastCharacterName);
				MonoSingletonPrefab<DialogStateMachine>.Instance.currentCharacters.Add(newCharacter);
				
				// Re-dispatches the same line now that newCharacter is mapped, so the mapping
				// checks in UpdateDialog see the updated state.
				UpdateDialog(subDialog,speakerName,listenerName);
		    }); 
			
				

		}
		
		/// <summary>
		/// Same two-item speaker-then-listener list as in DialogState, used as the candidate set
		/// for the outgoing character.
		/// </summary>
		protected List<string> GetCharacterList(string speakerName, string listenerName)  
		{
			List<string> list = new List<string>(); 
			list.Add (speakerName); 
			list.Add (listenerName);
			return list;
		}
		
	}
}
