/*
 * Shows up to five to-do entries for the current case (instant tasks, time walls, energy
 * consumables, or an end-case card) in fixed animation slots, and keeps them in step with the
 * presenter's task list. Initialize compares the presenter's tasks with a static history that
 * outlives the view, builds the entries that were already shown, and queues new tasks, vanished
 * tasks and consumable changes. Each frame, while the presenter allows it and loading has
 * completed, the idle state picks one queued change, and a chain of animation coroutines applies
 * it before returning to idle, so changes play one at a time. Inactivity timers make the entries
 * flash, and selection, cheat toggles and resource popups are forwarded to the presenter or raised
 * as events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using FenteRa.Analytics;

namespace BelsaZa
{
    [GUI(typeof(TodoPresenter))]
    public sealed class TodoView : GUIBaseView, ITodoView
    {
        /// <summary>
        /// Clip names looked up on each element's or slot's Animation component; NewTodoAppears is
        /// played forward to show an entry and backward to hide it.
        /// </summary>
        private const string TaskFallIn_AnimTag = "TaskFallIn";
        private const string MoveRowUp_AnimTag = "MoveRowUp";
        private const string NewToDoAppears_AnimTag = "NewTodoAppears";
        private const string TodoComplete_AnimTag = "TodoComplete";

        /// <summary>
        /// Cap on entries shown at once; entries are parented to mAnimNodes by their list index, so
        /// the serialized node list needs at least this many slots.
        /// </summary>
        private const int MaxTodoCount = 5;
        private const float LenghtBeforeAddingState = 0.6f;
        private const float DelayedPlayFallInAnim = 0.6f;

        /// <summary>
        /// Each event starts with an empty handler so it can be raised with no subscribers and no
        /// null check.
        /// </summary>
        public event Action<ResourceType, int, Action> PlaySpendResourcesAnim = (a, b, c) => { };
        public event Action OnUnlockLKAvailable = () => { };
        public event Action<List<TaskData>, bool> OnStartTasks = (a, b) => { };
        public event Action<List<TaskData>> OnNextCaseAnimEnded = (a) => { };
        public event Action OnTodoSelected = () => { };
        public event Action OnDeselectAll = () => { };

        /// <summary>
        /// Static, so the entries already shown stay known across view instances; keyed by entry
        /// task UniqueID and cleared by Initialize when the current case changes.
        /// </summary>
        static Dictionary<string, TaskSequence> mTodoHistory = new Dictionary<string, TaskSequence>();
        /// <summary>
        /// Insertion order of history keys, used to rebuild mDataTask in display order; a key can
        /// appear more than once if the same task is added to history twice.
        /// </summary>
        static LinkedList<string> mTodoHistoryKeysOrder = new LinkedList<string>();
        static string mLastCase = string.Empty;

        private ViewState mCurrentState = null;
        /// <summary>
        /// Tasks the presenter returns that history lacks; consumed one per AddingTodoState and
        /// removed once the element has faded in.
        /// </summary>
        private Dictionary<string, TaskSequence> mNewTask = new Dictionary<string, TaskSequence>();
        /// <summary>
        /// Tasks to show, keyed by entry task UniqueID; FillTasksList builds the initial elements
        /// from it.
        /// </summary>
        private Dictionary<string, TaskSequence> mDataTask = new Dictionary<string, TaskSequence>();
        /// <summary>
        /// History tasks the presenter no longer returns; each is animated out and dropped in
        /// OnElementFadeOutEnd.
        /// </summary>
        private Dictionary<string, TaskSequence> mPendingTaskToRemove = new Dictionary<string, TaskSequence>();
        /// <summary>
        /// Consumable elements whose star cost exceeds the current budget.
        /// </summary>
        private List<ToDoElement> mConsumableToRemove = new List<ToDoElement>();
        /// <summary>
        /// Pack types waiting to be shown, kept cheapest first by AddConsumables.
        /// </summary>
        private List<EconomyConfig.EnergyPackType> mConsumableToAdd = new List<EconomyConfig.EnergyPackType>();
        /// <summary>
        /// Elements on screen in slot order; element i sits under mAnimNodes[i].
        /// </summary>
        private List<ToDoElement> mPhysicalTodo = new List<ToDoElement>();

        /// <summary>
        /// Defaults replaced from InvestigationConfig in Initialize: seconds of idleness before
        /// flashing starts, and seconds between flash rounds.
        /// </summary>
        private float mInactivityTime = 20.0f;
        private float mFlashInterval = 4.0f;
        /// <summary>
        /// Stagger between elements within one flash round.
        /// </summary>
        private float mFlashIntervalBetweenTodoElement = 0.2f;

        /// <summary>
        /// MainTask UniqueID of the element last started through StartTasks; CompleteNextCase drops
        /// it from history.
        /// </summary>
        private string mTaskId;
        private bool mIsPromotionVisible = false;
        private bool mIsHappyHourVisible = false;
        /// <summary>
        /// Set by OnLoadingComplete; until then UpdateTodo does nothing, so no queued change plays.
        /// </summary>
        private bool mIsLoadingComplete = false;
        private bool mForceLockInput = false;
        private bool mDisposed = false;

        [SerializeField]
        private List<Transform> mAnimNodes = new List<Transform>();
        [SerializeField]
        private GameObject mInstantTodoWhite;
        [SerializeField]
        private GameObject mInstantTodoBlack;
        [SerializeField]
        private GameObject mTimewallTodoWhite;
        [SerializeField]
        private GameObject mTimewallTodoBlack;
        [SerializeField]
        private GameObject mConsumable;
        [SerializeField]
        private GameObject mEndCase;
        [SerializeField]
        private ToDoHappyHours mHappyHours;
        [SerializeField]
        private ToDoPromotion mPromotion;
        [SerializeField]
        private HappyHourEventHandler mHappyHourEventHandler;

        /// <summary>
        /// Multicast callback run once after the list settles, then cleared.
        /// </summary>
        private Action mOnTasksAvailable;
        /// <summary>
        /// Handles kept so CancelInactivityFeedback can stop these exact coroutines.
        /// </summary>
        private IEnumerator mOnIdleCoroutine;
        private IEnumerator mPeriodicFlashLoopCoroutine;

        public void StartSpendAnim(int cost, Action callback)
        {
            PlaySpendResourcesAnim(ResourceType.Cash, cost, callback);
        }

        public void NotifyUnlockLKAvailable()
        {
            OnUnlockLKAvailable();
        }

        /// <summary>
        /// Remembers the started element's main task and raises OnStartTasks with the element's
        /// mForceFree flag.
        /// </summary>
        public void StartTasks(ToDoElement element, List<TaskData> tasks)
        {
            mTaskId = element.TodoData.MainTask.UniqueID;
            OnStartTasks(tasks, element.mForceFree);
        }

        TodoPresenter Presenter
        {
            get
            {
                return mPresenter as TodoPresenter;
            }
        }

        public bool ForceLockInput
        {
            get
            {
                return mForceLockInput;
            }
            set
            {
                mForceLockInput = value;
            }
        }

        /// <summary>
        /// Waits for the end of this frame and then a zero-length WaitForSeconds, which resumes on
        /// a later frame, so the callbacks run after the changes made this frame; clearing
        /// afterwards means each registration fires at most once.
        /// </summary>
        IEnumerator OnTasksAvailable()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0f);
            if (mOnTasksAvailable != null)
            {
                mOnTasksAvailable();
                mOnTasksAvailable = null;
            }
        }

        /// <summary>
        /// Callbacks combine with +=, so registering the same delegate twice invokes it twice
        /// unless it is unregistered.
        /// </summary>
        public void RegisterOnTasksAvailable(Action onAnimEnd)
        {
            mOnTasksAvailable += onAnimEnd;
        }

        public void UnregisterOnTasksAvailable(Action onAnimEnd)
        {
            mOnTasksAvailable -= onAnimEnd;
        }

        public override bool IsRoot
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only acts while the presenter's auto-complete mode is on; removing the entry task from
        /// history means the next CheckTasksList does not queue it for a removal animation.
        /// </summary>
        public void AutoCompleteTask(ToDoElement element)
        {
            if (Presenter.IsAutoCompleteTodoActive())
            {
                string taskID = element.TodoData.EntryTask.UniqueID;

                Presenter.OnAutoComplete(element);
                mTodoHistory.Remove(taskID);
                mTodoHistoryKeysOrder.Remove(taskID);
            }
        }

        public bool IsAutoCompleteActive()
        {
            return Presenter != null && Presenter.IsAutoCompleteTodoActive();
        }

        void OnTaskCompleted(ToDoElement todoElement)
        {
            Presenter.OnTaskCompleted();
        }

        public void PayTimeWallWithStar(System.Action callback)
        {
            Presenter.PayTimeWallWithStar(callback);
        }

        public void OnEnable()
        {
            // Registers debug toggles while the view is enabled; the IDs must match those removed
            // in OnDisable. Toggling consumables recomputes the queues at once, and toggling
            // autocomplete is pushed to every element on screen.
            CheatMenu.AddToggle("csAddConsumables", "Toggle consummables", KeyCode.C, () => Presenter.IsAutoAddConsumableCheatActive(),
                                (value) =>
                                {
                                    Presenter.CheatAutoAddConsumables(value);
                                    RefreshConsumables();
                                });
            CheatMenu.AddToggle("csAutoCompleteTodo", "Toggle autocomplete", KeyCode.J, () => Presenter.IsAutoCompleteTodoActive(),
                                (value) =>
                                {
                                    Presenter.CheatAutoCompleteTodo(value);
                                    foreach (ToDoElement element in mPhysicalTodo)
                                        element.CheatAutoComplete = value;
                                });
            CheatMenu.AddToggle("csDialogOnly", "Toggle only dialogs", KeyCode.None, () => Presenter.CheatDialogOnly, (value) => Presenter.CheatDialogOnly = value);
        }

        public void OnDisable()
        {
            CheatMenu.RemoveItem("csAddConsumables");
            CheatMenu.RemoveItem("csDialogOnly");
            CheatMenu.RemoveItem("csAutoCompleteTodo");
        }

        /// <summary>
        /// Stops flash feedback before handing the purchase to the presenter.
        /// </summary>
        public void OpenConsumablePopup(EconomyConfig.EnergyPack pack, System.Action callbackOnComplete)
        {
            CancelInactivityFeedback();
            Presenter.OnConsumableBought(pack, callbackOnComplete);
        }

        public void OnResourceLacking(ResourceType resourceType)
        {
            CancelInactivityFeedback();
            // OnClosePopupResourceLacking restarts the idle countdown when the popup closes.
            Presenter.OnResourceLacking(resourceType, OnClosePopupResourceLacking);
        }

        public void OpenMarketForPromotion()
        {
            // Opens the cash market with a no-op close callback, so unlike OnResourceLacking it
            // neither cancels nor restarts the inactivity feedback.
            Presenter.OnResourceLacking(ResourceType.Cash, delegate () { });
        }

        public void OnClosePopupResourceLacking()
        {
            OnTodoElementTouch();
        }

        public void CancelInactivityFeedback()
        {
            // Stops the idle wait and the flash loop and forgets them; a coroutine that was never
            // started is skipped.
            if (mOnIdleCoroutine != null)
                StopCoroutine(mOnIdleCoroutine);
            mOnIdleCoroutine = null;

            if (mPeriodicFlashLoopCoroutine != null)
                StopCoroutine(mPeriodicFlashLoopCoroutine);
            mPeriodicFlashLoopCoroutine = null;
        }

        #region PRIVATE_METHODS

        /// <summary>
        /// Guarded by mDisposed so repeat calls go straight to the base. Feedback and all
        /// coroutines stop first so no animation callback runs against the lists cleared below.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                CancelInactivityFeedback();

                StopAllCoroutines();

                // Empties mPhysicalTodo without destroying the GameObjects.
                ClearAllTasks(false);
                mCurrentState = null;

                //Remove event
                PlaySpendResourcesAnim = null;
                OnUnlockLKAvailable = null;
                OnStartTasks = null;
                OnNextCaseAnimEnded = null;
                OnTodoSelected = null;

                //Destroy objects
                if (mConsumableToRemove != null)
                {
                    mConsumableToRemove.Clear();
                    mConsumableToRemove = null;
                }

                if (mPhysicalTodo != null)
                {
                    foreach(ToDoElement toDo in mPhysicalTodo)
                    {
                        toDo.Dispose();
                        Destroy(toDo.gameObject);
                    }

                    mPhysicalTodo.Clear();
                    mPhysicalTodo = null;
                }

                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// With destroyObjects false only the list is emptied and the GameObjects stay in the
        /// scene.
        /// </summary>
        private void ClearAllTasks(bool destroyObjects = true)
        {
            if (destroyObjects)
            {
                foreach (ToDoElement element in mPhysicalTodo)
                    Destroy(element.gameObject);
            }

            //Vider la liste
            mPhysicalTodo.Clear();
        }

        /// <summary>
        /// History and its order list are cleared together because CheckTasksList looks up every
        /// ordered key in mTodoHistory.
        /// </summary>
        public void ClearHistory()
        {
            mTodoHistory.Clear();
            mTodoHistoryKeysOrder.Clear();
        }

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Must run before the state machine starts: it loads the task list, queues changes, and
        /// builds the elements that were already shown.
        /// </summary>
        public void Initialize()
        {
            // Resets the time wall's static pending social coin count at each view start.
            TodoTimewall.PendingSpentSocialCoins = 0;
            bool SetActionsVisibleOnInit = true;

            // History carries over only while the same case stays open; a different case starts
            // with no history, so every task is built directly rather than queued as new.
            if (NavigationController.CurrentCase != mLastCase)
            {
                ClearHistory();
                mLastCase = NavigationController.CurrentCase;
            }

            mInactivityTime = SwrveConfig.Get<InvestigationConfig>().TimeBeforeInactivity;
            mFlashInterval = SwrveConfig.Get<InvestigationConfig>().InactivityFlashInterval;
            // Input stays locked until UpdateTodo finds nothing left to animate.
            LockTasksInput(true);


            // Arriving from the world map, slots are not recentered and elements start at alpha 0
            // for DelayedBeginningAnimation to reveal; from anywhere else they appear at once.
            if (NavigationController.HasInstance == true && NavigationController.PreviousScene != Scenes.WorldMap)
            {
                CenterTasks();
            }
            else
            {
                SetActionsVisibleOnInit = false;
            }

            // CheckTasksList must run first: it fills mDataTask and mConsumableToAdd, which
            // FillTasksList reads.
            CheckTasksList();

            //Creer les todo elements
            FillTasksList(SetActionsVisibleOnInit);
        }

        public void EnterBeginningState()
        {
            // BeginningState.EnterState calls PlayBeginningAnimation.
            ChangeState(new BeginningState(this));
        }

        public void PlayBeginningAnimation()
        {
            LockTasksInput(true);

            // From the world map the staggered reveal ends in IdleState itself; from anywhere else
            // the elements are already visible, so the view recenters and goes idle directly.
            if (NavigationController.HasInstance == true && NavigationController.PreviousScene == Scenes.WorldMap)
            {
                PlayAllTaskBeginningAnimation();
            }
            else
            {
                CenterTasks();
                ChangeState(new IdleState(this));
            }
        }

        /// <summary>
        /// Shows at most one new task per call. With nothing queued or all five slots taken it
        /// returns to idle at once; otherwise the first queued task that yields an element starts
        /// its fade-in, whose coroutine later returns to idle.
        /// </summary>
        public void AddTodo()
        {
            LockTasksInput(true);

            if (mNewTask.Count == 0 || mPhysicalTodo.Count >= MaxTodoCount)
            {
                //on passe à l'état Idle
                ChangeState(new IdleState(this));
                return;
            }

            foreach (TaskSequence td in mNewTask.Values)
            {
                ToDoElement tempTaskElement = CreateTodoElement(td, false);
                if (tempTaskElement != null)
                {
                    if (tempTaskElement is TodoTimewall)
                        MasterAudio.PlaySoundAndForget("Timewall_ring");

                    // A NextCase task recomputes consumables passing true to CanConsumableBeAdded.
                    if (td.EntryTask.Type == TaskData.TaskType.NextCase)
                        RefreshConsumables(true);

                    AddTodoElement(tempTaskElement);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the first queued pack that produces an element; OnElementFadeInEnd later removes
        /// it from the queue and returns to idle.
        /// </summary>
        public void AddConsumable()
        {
            LockTasksInput(true);

            foreach (EconomyConfig.EnergyPackType consumable in mConsumableToAdd)
            {
                ToDoElement tempTaskElement = CreateConsumable(consumable, false);
                if (tempTaskElement != null)
                {
                    StartAddTodoElement(tempTaskElement);
                    break;
                }
            }
        }

        /// <summary>
        /// Animates out one element whose entry task matches a pending removal, comparing entry
        /// task references; the other pending removals wait for later cycles.
        /// </summary>
        public void RemoveTodo()
        {
            LockTasksInput(true);

            if (mPendingTaskToRemove.Count == 0)
            {
                ChangeState(new IdleState(this));
                return;
            }

            foreach (ToDoElement element in mPhysicalTodo)
            {
                foreach (TaskSequence pendingTask in mPendingTaskToRemove.Values)
                {
                    if (element.TodoData != null && element.TodoData.EntryTask == pendingTask.EntryTask)
                    {
                        RemoveTodoElement(element);
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Logs the case-finished event with the case log name, lets the presenter complete the
        /// case, and drops the task recorded by StartTasks from history.
        /// </summary>
        public void CompleteNextCase()
        {
            // analytics case completed 100%
            string eventName = "Cases;All;Finished";

            var logData = new Dictionary<string, object>()
            {
                { "case_name", NavigationController.CurrentCaseLogName }
            };
            FenteRaAnalytics.LogEvent(eventName, logData);

            Presenter.OnCaseCompleted();
            mTodoHistory.Remove(mTaskId);
            mTodoHistoryKeysOrder.Remove(mTaskId);
        }

        /// <summary>
        /// Fades out one queued consumable, without the completion clip that tasks play first.
        /// </summary>
        public void RemoveConsumable()
        {
            LockTasksInput(true);

            foreach (ToDoElement element in mPhysicalTodo)
            {
                foreach (ToDoElement pendingTask in mConsumableToRemove)
                {
                    if (element == pendingTask)
                    {
                        StartTodoElementFadeOut(element);
                        return;
                    }
                }
            }

        }

        private void RemoveTodoElement(ToDoElement todoElement)
        {
            StartTodoComplete(todoElement);
        }

        void StartTodoComplete(ToDoElement todoElement)
        {
            //Lancer l'animation
            todoElement.GetComponent<Animation>().Play(TodoComplete_AnimTag);
            //Lancer la coroutine
            StartCoroutine(OnElementCompleted(todoElement.GetComponent<Animation>()[TodoComplete_AnimTag].length, todoElement));
        }

        IEnumerator OnElementCompleted(float animTime, ToDoElement todoElement)
        {
            yield return new WaitForSeconds(animTime);
            yield return new WaitForEndOfFrame();

            MasterAudio.PlaySoundAndForget("New_Task_Complete");

            //Prepare l'animation d'effacement
            StartTodoElementFadeOut(todoElement);
        }

        void StartTodoElementFadeOut(ToDoElement todoElement)
        {
            // Plays the appear clip backwards from its end so the element hides along the path it
            // appeared; at speed -1 the clip still takes its full length, which the coroutine
            // waits for.
            todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].normalizedTime = 1;
            todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].speed = -1;
            todoElement.GetComponent<Animation>().Play(NewToDoAppears_AnimTag);

            //Lancer la coroutine
            StartCoroutine(OnElementFadeOutEnd(todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].length, todoElement));
        }

        IEnumerator OnElementFadeOutEnd(float animTime, ToDoElement todoElement)
        {
            yield return new WaitForSeconds(animTime);
            yield return new WaitForEndOfFrame();

            // The row is read before the element leaves the list, so ReorganizeList knows which
            // slots sit below it.
            int rowToRemove = mPhysicalTodo.IndexOf(todoElement);
            TaskSequence tasks = todoElement.TodoData;

            if (tasks != null)
            {
                string strKey = tasks.EntryTask.UniqueID;

                mDataTask.Remove(strKey);
                mTodoHistory.Remove(strKey);
                mTodoHistoryKeysOrder.Remove(strKey);
                mPendingTaskToRemove.Remove(strKey);
            }

            mPhysicalTodo.Remove(todoElement);
            mConsumableToRemove.Remove(todoElement);

            todoElement.SafeDestroy();
            ReorganizeList(rowToRemove);
        }

        void AddTodoElement(ToDoElement todoElement)
        {
            StartAddTodoElement(todoElement);
        }

        /// <summary>
        /// Plays the appear clip forward from its start; without an Animation component the end
        /// handler runs after a zero wait and a warning is logged.
        /// </summary>
        void StartAddTodoElement(ToDoElement todoElement)
        {
            if (todoElement.GetComponent<Animation>() != null)
            {
                todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].normalizedTime = 0;
                todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].speed = 1;
                todoElement.GetComponent<Animation>().Play(NewToDoAppears_AnimTag);
                MasterAudio.PlaySoundAndForget("New_Task_V5");

                StartCoroutine(OnElementFadeInEnd(todoElement.GetComponent<Animation>()[NewToDoAppears_AnimTag].length, todoElement));
            }
            else
            {
                StartCoroutine(OnElementFadeInEnd(0, todoElement));
                Debug.LogWarning("Animation introuvable");
            }
        }

        IEnumerator OnElementFadeInEnd(float animTime, ToDoElement todoElement)
        {
            yield return new WaitForSeconds(animTime);
            yield return new WaitForEndOfFrame();

            // Dequeues what was just shown: a consumable by pack type (the first matching entry),
            // a task by entry UniqueID.
            if (todoElement is ToDoConsumable)
                mConsumableToAdd.Remove((todoElement as ToDoConsumable).PackType);
            else
                mNewTask.Remove(todoElement.TodoData.EntryTask.UniqueID);

            ChangeState(new IdleState(this));
        }

        /// <summary>
        /// Drives the state machine each frame only while a presenter is attached and allows new
        /// tasks; only IdleState does work in Update, so while an add or remove chain runs nothing
        /// new starts.
        /// </summary>
        void Update()
        {
            if (Presenter == null)
                return;

            if (Presenter.CanNewTaskBeAdded == true)
            {
                UpdateCurrentState();
            }
        }

        /// <summary>
        /// Picks the next change by priority: task removals, then task additions if a slot is free,
        /// consumable removals, then consumable additions. With one task pending removal and two
        /// new tasks queued, the removal plays first and the additions follow on later idle frames.
        /// When nothing is queued it runs any tasks-available callbacks, sets the input lock to
        /// ForceLockInput, and tries the promotion and happy hour.
        /// </summary>
        public void UpdateTodo()
        {
            if (!mIsLoadingComplete)
                return;

            if (mPendingTaskToRemove.Count > 0)
            {
                ChangeState(new RemovingTodoState(this));
            }
            else if (mNewTask.Count > 0 && mPhysicalTodo.Count < MaxTodoCount)
            {
                ChangeState(new AddingTodoState(this));
            }
            else if (mConsumableToRemove.Count > 0)
            {
                ChangeState(new RemovingConsumableState(this));
            }
            else if (mConsumableToAdd.Count > 0 && mPhysicalTodo.Count < MaxTodoCount)
            {
                ChangeState(new AddingConsumableState(this));
            }
            else
            {
                if (mOnTasksAvailable != null)
                {
                    StartCoroutine(OnTasksAvailable());
                }
                //Attend la fin de l'animation avant de déverrouiller les inputs
                LockTasksInput(this.ForceLockInput);
                CreatePromotion();
                CreateHappyHour();
            }

        }
        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Plays MoveRowUp on every slot below the removed row. mPhysicalTodo has already shrunk,
        /// so the loop runs up to its new Count: with four elements and row 1 removed, Count is 3
        /// and slots 2 and 3 move. The wait is the last clip's length, or zero when the bottom row
        /// was removed.
        /// </summary>
        void ReorganizeList(int rowToRemove)
        {
            //lancer l'animation MoveUp
            float duration = 0;
            for (int i = rowToRemove + 1; i <= mPhysicalTodo.Count; i++)
            {
                //Lancer animation MoveUp
                mAnimNodes[i].GetComponent<Animation>().Play(MoveRowUp_AnimTag);
                duration = mAnimNodes[i].GetComponent<Animation>()[MoveRowUp_AnimTag].length;
            }

            StartCoroutine(OnReorganizeEnd(duration));
        }

        /// <summary>
        /// Elements are detached keeping their world position so the slots can be reset to centre
        /// without moving them, then reparented in list order so element i sits under slot i again.
        /// </summary>
        IEnumerator OnReorganizeEnd(float duration)
        {
            yield return new WaitForSeconds(duration);
            yield return new WaitForEndOfFrame();

            //Reset les noeuds
            foreach (ToDoElement task in mPhysicalTodo)
                task.transform.SetParent(null, true);
            CenterTasks();

            for (int index = 0; index < mPhysicalTodo.Count; index++)
            {
                mPhysicalTodo[index].transform.SetParent(mAnimNodes[index], true);
                mPhysicalTodo[index].transform.localScale = Vector3.one;
                mPhysicalTodo[index].transform.localPosition = Vector3.zero;
            }
            // Extra pause before returning to idle.
            yield return new WaitForSeconds(DelayedPlayFallInAnim);

            ChangeState(new IdleState(this));
        }

        /// <summary>
        /// Parents an element to a slot and resets its local scale and position so it sits at the
        /// slot origin.
        /// </summary>
        void SetupTodoTransform(Transform todo, int parentNodeIndex)
        {
            todo.SetParent(mAnimNodes[parentNodeIndex]);
            todo.localScale = Vector3.one;
            todo.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Rebuilds every element from scratch. Each CreateTodoElement records the task in history
        /// again, refilling what CheckTasksList cleared. The end-case card is built only when no
        /// task was shown, data is empty and FTUEUtils.IsFtue2Completed is true. Queued consumables
        /// are built directly, then the queue is cleared so AddingConsumableState does not animate
        /// them again.
        /// </summary>
        void FillTasksList(bool SetActionsVisibleOnInit)
        {
            //Vider la liste de todo physique
            ClearAllTasks();

            //Creer les todo Elements
            foreach (TaskSequence tasks  in mDataTask.Values)
            {
                CreateTodoElement(tasks, SetActionsVisibleOnInit);
            }

            if (mTodoHistory.Count == 0 && mDataTask.Count == 0 && FTUEUtils.IsFtue2Completed)
            {
                CreateEndCase();
            }

            foreach (EconomyConfig.EnergyPackType energyPack in mConsumableToAdd)
            {
                CreateConsumable(energyPack);
            }

            mConsumableToAdd.Clear();
        }

        /// <summary>
        /// Writes a new TaskSequence built from tasks under the entry task ID, and appends the ID
        /// to the order list even if it is already there.
        /// </summary>
        void AddTodoHistory(TaskSequence tasks)
        {
            mTodoHistory[tasks.EntryTask.UniqueID] = new TaskSequence(tasks);
            mTodoHistoryKeysOrder.AddLast(tasks.EntryTask.UniqueID);
        }

        /// <summary>
        /// Returns null once five elements exist; otherwise records the task in history and builds
        /// a time wall for a TimeWall entry task, or an instant action for any other type.
        /// </summary>
        ToDoElement CreateTodoElement(TaskSequence tasks, bool isVisibleOnInit = true)
        {
            if (mPhysicalTodo.Count >= MaxTodoCount)
            {
                Debug.LogWarning("Limite atteinte de " + MaxTodoCount + " Todo elements");
                return null;
            }

            AddTodoHistory(tasks);

            switch (tasks.EntryTask.Type)
            {
                case TaskData.TaskType.TimeWall:
                    return CreateTimewall(tasks, isVisibleOnInit);

                default:
                    return CreateInstantTask(tasks, isVisibleOnInit);
            }

        }

        /// <summary>
        /// Picks the black or white prefab by the entry task's side and places it in the next free
        /// slot; a hidden element starts at alpha 0, a visible one shows its star icon at once.
        /// Completion goes to CompleteTimeWall.
        /// </summary>
        ToDoElement CreateTimewall(TaskSequence tasks, bool isVisibleOnInit)
        {
            GameObject newTask = null;

            if (tasks.EntryTask.TaskSide == TaskData.Side.Black)
            {
                newTask = Instantiate(mTimewallTodoBlack);
            }
            else
            {
                newTask = Instantiate(mTimewallTodoWhite);
            }

            SetupTodoTransform(newTask.transform, mPhysicalTodo.Count);
            TodoTimewall currentScript = newTask.GetComponent<TodoTimewall>();
            if (currentScript == null)
            {
                Debug.LogError("Script introuvable sur gameobject");
                return null;
            }

            if (!isVisibleOnInit)
                currentScript.InitializeAlpha(0);
            else
                currentScript.ShowStarIcon();

            currentScript.Init(this, tasks, CompleteTimeWall, OnTodoElementTouch, OnResourceLacking);
            currentScript.SelectedEvent += OnSelected;

            currentScript.CheatAutoComplete = Presenter.IsAutoCompleteTodoActive();

            mPhysicalTodo.Add(currentScript);
            return currentScript;
        }

        /// <summary>
        /// Same steps as CreateTimewall with the instant prefabs and OnTaskCompleted as the
        /// completion handler.
        /// </summary>
        ToDoElement CreateInstantTask(TaskSequence tasks, bool isVisibleOnInit)
        {
            GameObject newTask = null;

            if (tasks.EntryTask.TaskSide == TaskData.Side.Black)
            {
                newTask = Instantiate(mInstantTodoBlack);
            }
            else
            {
                newTask = Instantiate(mInstantTodoWhite);
            }

            SetupTodoTransform(newTask.transform, mPhysicalTodo.Count);
            TodoInstantAction currentScript = newTask.GetComponent<TodoInstantAction>();
            if (currentScript == null)
            {
                Debug.LogError("Script introuvable sur gameobject");
                return null;
            }
            if (!isVisibleOnInit) currentScript.InitializeAlpha(0);
            currentScript.Init(this, tasks, OnTaskCompleted, OnTodoElementTouch, OnResourceLacking);
            currentScript.SelectedEvent += OnSelected;

            currentScript.CheatAutoComplete = Presenter.IsAutoCompleteTodoActive();

            mPhysicalTodo.Add(currentScript);
            return currentScript;
        }

        /// <summary>
        /// Fetches the pack data from EconomyConfig; completion recomputes the consumable queues
        /// and a purchase goes through OpenConsumablePopup.
        /// </summary>
        ToDoElement CreateConsumable(EconomyConfig.EnergyPackType consumableType, bool isVisibleOnInit = true)
        {
            if (mPhysicalTodo.Count >= MaxTodoCount)
            {
                Debug.LogWarning("Limite atteinte de " + MaxTodoCount + " Todo elements");
                return null;
            }

            GameObject newConsumable = Instantiate(mConsumable);
            SetupTodoTransform(newConsumable.transform, mPhysicalTodo.Count);
            ToDoConsumable currentScript = newConsumable.GetComponent<ToDoConsumable>();
            if (currentScript == null)
            {
                Debug.LogError("Script introuvable sur gameobject");
                return null;
            }
            if (!isVisibleOnInit) currentScript.InitializeAlpha(0);

            EconomyConfig.EnergyPack pack;
            EconomyConfig economyConfig = SwrveConfig.Get<EconomyConfig>();
            if (economyConfig != null)
            {
                pack = economyConfig.GetPackData(consumableType);
            }
            else
            {
                Debug.LogWarning(" Config [EconomyConfig] introuvable");
                return null;
            }

            currentScript.Init(this, pack, CompleteConsumables, OnTodoElementTouch, OpenConsumablePopup);
            currentScript.SelectedEvent += OnSelected;
            mPhysicalTodo.Add(currentScript);
            return currentScript;
        }

        /// <summary>
        /// Builds the end-of-case card in the next slot; it takes no task data.
        /// </summary>
        ToDoElement CreateEndCase()
        {
            if (mPhysicalTodo.Count >= MaxTodoCount)
            {
                Debug.LogWarning("Limite atteinte de " + MaxTodoCount + " Todo elements");
                return null;
            }

            GameObject newEndCase = Instantiate(mEndCase);
            SetupTodoTransform(newEndCase.transform, mPhysicalTodo.Count);
            ToDoEndCase currentScript = newEndCase.GetComponent<ToDoEndCase>();
            if (currentScript == null)
            {
                Debug.LogError("Script introuvable sur gameobject");
                return null;
            }

            currentScript.Init(this);
            currentScript.SelectedEvent += OnSelected;

            mPhysicalTodo.Add(currentScript);
            return currentScript;
        }

        /// <summary>
        /// Shown when a conversion deal is available or the starter pack bundle is active, and a
        /// slot is free.
        /// </summary>
        void CreatePromotion()
        {
            if (!StateMachine.DynamicConversionSystem.HasDealAvailable
                && !SwrveConfig.Get<StarterPackBundlePackConfig>().IsActive()
            )
                return;

            if (mPhysicalTodo.Count >= MaxTodoCount)
                return;

            mIsPromotionVisible = true;
            mPromotion.SetupAndShow();
        }

        /// <summary>
        /// Skipped while the promotion or happy hour is already shown or the slots are full;
        /// otherwise shown only while HappyHoursConfig reports an active happy hour, with the icon
        /// set from the current item's type and modifier.
        /// </summary>
        void CreateHappyHour()
        {
            if (mIsPromotionVisible || mIsHappyHourVisible || mPhysicalTodo.Count >= MaxTodoCount)
                return;

            HappyHoursConfig hapyHourConfig = SwrveConfig.Get<HappyHoursConfig>();
            if (hapyHourConfig.IsHappyHourActive)
            {
                HappyHoursConfig.HappyHoursItem currentHappyHour = hapyHourConfig.GetCurrentHappyHours();
                mHappyHourEventHandler.SetIcon(currentHappyHour.Type, currentHappyHour.Modifier);
                mHappyHours.SetupAndShow();
            }
        }

        /// <summary>
        /// Resets every slot to local zero, undoing MoveRowUp offsets.
        /// </summary>
        void CenterTasks()
        {
            foreach (Transform element in mAnimNodes)
            {
                element.localPosition = Vector3.zero;
            }
        }

        void PlayAllTaskBeginningAnimation()
        {
            StartCoroutine(DelayedBeginningAnimation());
        }

        /// <summary>
        /// Plays each element's appear clip in slot order and starts the next after half of the
        /// current clip, so reveals overlap. Afterwards one flash round runs, the view goes idle
        /// and the tasks-available callbacks fire.
        /// </summary>
        IEnumerator DelayedBeginningAnimation()
        {
            foreach (ToDoElement item in mPhysicalTodo)
            {
                if (item is TodoTimewall)
                    MasterAudio.PlaySoundAndForget("Timewall_ring");

                item.PlayAnim(NewToDoAppears_AnimTag);
                yield return new WaitForSeconds((item.GetComponent<Animation>()[NewToDoAppears_AnimTag].length * 0.5f));
            }

            PeriodicFlash();

            //on passe à l'état Idle
            ChangeState(new IdleState(this));
            StartCoroutine(OnTasksAvailable());
        }

        /// <summary>
        /// Applies to the elements present now; an element created later keeps its own lock state
        /// until the next call.
        /// </summary>
        void LockTasksInput(bool locked)
        {
            for (int index = 0; index < mPhysicalTodo.Count; ++index)
            {
                mPhysicalTodo[index].LockInput = locked;
            }
        }

        /// <summary>
        /// Compares the presenter's tasks with history. A task counts as new only when history is
        /// non-empty and lacks it, so on the first load of a case everything is built directly.
        /// History entries the presenter no longer returns are queued for removal. With history
        /// present, mDataTask is rebuilt from history in its original order, so it holds the tasks
        /// shown before, including those leaving, and leaves out new ones, which arrive later with
        /// an animation.
        /// </summary>
        void CheckTasksList()
        {
            mDataTask = Presenter.GetTasks();

            foreach (TaskSequence tasks in mDataTask.Values)
            {
                if (mTodoHistory.Count > 0 && !mTodoHistory.ContainsKey(tasks.EntryTask.UniqueID))
                {
                    mNewTask[tasks.EntryTask.UniqueID] = tasks;
                }
            }

            foreach (TaskSequence td in mTodoHistory.Values)
            {
                if (!mDataTask.ContainsKey(td.EntryTask.UniqueID))
                {
                    mPendingTaskToRemove[td.EntryTask.UniqueID] = td;
                }
            }

            //Reorganisation de mDataTask
            if (mTodoHistory.Count > 0)
            {
                mDataTask.Clear();
                foreach (string currentID in mTodoHistoryKeysOrder)
                {
                    // Skips IDs listed twice in the order list, which would make Dictionary.Add
                    // throw.
                    if (mDataTask.ContainsKey(currentID))
                    {
                        //ignore
                    }
                    else
                    {
                        TaskSequence td = mTodoHistory[currentID];
                        mDataTask.Add(currentID, td);
                    }
                }
            }

            RefreshConsumables();

            // History is cleared here because FillTasksList records every built task again.
            mTodoHistory.Clear();
            mTodoHistoryKeysOrder.Clear();
        }

        /// <summary>
        /// Called when a consumable is completed; recomputes the queues without the
        /// just-finished-case flag.
        /// </summary>
        public void CompleteConsumables(ToDoElement element)
        {
            RefreshConsumables(false);
        }

        /// <summary>
        /// Both queues are rebuilt from scratch: removals always, additions only when the presenter
        /// allows consumables.
        /// </summary>
        void RefreshConsumables(bool hasJustFinishCase = false)
        {

            mConsumableToRemove.Clear();
            mConsumableToAdd.Clear();
            CheckConsumableToRemove();

            if (Presenter.CanConsumableBeAdded(hasJustFinishCase))
            {
                AddConsumables();
            }
        }

        /// <summary>
        /// Stars the presenter reports as left, minus the NextCase star wall cost while the current
        /// case is not completed, so that cost is held back from consumables. For example 10 stars
        /// with a NextCase cost of 4 leaves 6.
        /// </summary>
        public int GetAvailableStarLeftForConsumable()
        {
            int tempStars = Presenter.GetAvailableStarsLeft();

            SaveData.UserData userData = TaldavexSingleton.Context.CurrentUser.Get();
            if (userData.GetCaseData(NavigationController.CurrentCase).IsCompleted.Value == false)
            {
                tempStars -= SwrveConfig.Get<WallConfig>().GetStarWallCost("NextCase");
            }

            return tempStars;
        }

        /// <summary>
        /// The consumable budget less a fixed 15; a budget of 20 gives 5.
        /// </summary>
        public int GetAvailableStarLeftBeforeLK()
        {
            return GetAvailableStarLeftForConsumable() - 15;
        }

        /// <summary>
        /// Queues each consumable on screen whose star cost exceeds the budget; with a budget of 2
        /// a 3-star pack is queued and the 1- and 2-star packs stay.
        /// </summary>
        void CheckConsumableToRemove()
        {
            int tempStars = GetAvailableStarLeftForConsumable();

            foreach (ToDoElement element in mPhysicalTodo)
            {
                if (element is ToDoConsumable)
                {
                    ToDoConsumable current = element as ToDoConsumable;
                    if (tempStars < current.StarCost)
                    {
                        mConsumableToRemove.Add(current);
                    }
                }
            }
        }

        /// <summary>
        /// Queues each pack size whose star cost fits the budget and that is not already on screen,
        /// mapping costs 1, 2 and 3 to Small, Medium and Large. Inserting at the front in Large,
        /// Medium, Small order leaves the list cheapest first: with 3 stars and only a Medium
        /// shown, Large then Small are inserted, giving Small, Large.
        /// </summary>
        void AddConsumables()
        {
            int tempStars = GetAvailableStarLeftForConsumable();
            bool[] currentConsumableInList = { false, false, false };

            foreach (ToDoElement element in mPhysicalTodo)
            {
                if (element is ToDoConsumable)
                {
                    ToDoConsumable current = element as ToDoConsumable;

                    if (current.StarCost == 3)
                        currentConsumableInList[2] = true;
                    else if (current.StarCost == 2)
                        currentConsumableInList[1] = true;
                    else if (current.StarCost == 1)
                        currentConsumableInList[0] = true;
                }
            }

            if (tempStars >= 3 && !currentConsumableInList[2])
            {
                mConsumableToAdd.Insert(0, EconomyConfig.EnergyPackType.Large);
            }
            if (tempStars >= 2 && !currentConsumableInList[1])
            {
                mConsumableToAdd.Insert(0, EconomyConfig.EnergyPackType.Medium);
            }
            if (tempStars >= 1 && !currentConsumableInList[0])
            {
                mConsumableToAdd.Insert(0, EconomyConfig.EnergyPackType.Small);
            }
        }

        /// <summary>
        /// Blocks input while the auto-played fragment check runs, then reports the completion and
        /// lifts the block; the +1 and -1 must stay paired.
        /// </summary>
        public void CompleteTimeWall(ToDoElement element)
        {
            InputBlockerMask.AddBlockValue(1);
            NavigationController.CheckForAutoPlayedFragment().Then(() =>
            {
                Presenter.OnTaskCompleted();
                InputBlockerMask.AddBlockValue(-1);
            }).Done();

        }

        /// <summary>
        /// Any touch restarts the inactivity countdown: earlier feedback stops and a new idle wait
        /// begins.
        /// </summary>
        public void OnTodoElementTouch()
        {
            CancelInactivityFeedback();

            mOnIdleCoroutine = OnIdle();
            StartCoroutine(mOnIdleCoroutine);
        }

        /// <summary>
        /// After mInactivityTime seconds without a restart, starts the endless flash loop, unless a
        /// TutorialPlayer instance exists.
        /// </summary>
        IEnumerator OnIdle()
        {
            yield return new WaitForSeconds(mInactivityTime);

            if (TutorialPlayer.HasInstance)
                yield break;

            mPeriodicFlashLoopCoroutine = PeriodicFlashLoop();
            StartCoroutine(mPeriodicFlashLoopCoroutine);
        }

        /// <summary>
        /// Unblocks UpdateTodo and flashes the entries once when not coming from the world map.
        /// </summary>
        public void OnLoadingComplete()
        {
            mIsLoadingComplete = true;
            PlayFlashAfterHO();
        }

        public void PlayFlashAfterHO()
        {
            if (NavigationController.PreviousScene != Scenes.WorldMap)
                PeriodicFlash();
        }

        /// <summary>
        /// Runs until CancelInactivityFeedback or StopAllCoroutines stops it, one flash round every
        /// mFlashInterval seconds.
        /// </summary>
        IEnumerator PeriodicFlashLoop()
        {
            while (true)
            {
                PeriodicFlash();
                yield return new WaitForSeconds(mFlashInterval);
            }
        }

        void PeriodicFlash()
        {
            StartCoroutine(FlashAnimation());
        }

        /// <summary>
        /// Iterates over a copy because elements can be added or removed during the waits; it stops
        /// at the first null element, which includes destroyed Unity objects.
        /// </summary>
        IEnumerator FlashAnimation()
        {
            List<ToDoElement> tempTodo = new List<ToDoElement>(mPhysicalTodo);

            foreach (ToDoElement element in tempTodo)
            {
                if (element == null)
                    break;

                element.FlashAnimation();
                yield return new WaitForSeconds(mFlashIntervalBetweenTodoElement);
            }
        }
        #endregion

        #region STATE MANAGEMENT

        /// <summary>
        /// The new state is stored before EnterState runs because EnterState may itself call
        /// ChangeState, as AddTodo does when returning straight to idle, and the nested call must
        /// leave the state just entered.
        /// </summary>
        void ChangeState(ViewState state)
        {
            if (mCurrentState != null)
                mCurrentState.LeaveState();

            mCurrentState = state;

            mCurrentState.EnterState();
        }

        void UpdateCurrentState()
        {
            if (mCurrentState != null)
                mCurrentState.Update();
        }

        /// <summary>
        /// Raises OnDeselectAll first so listeners clear their own selection, deselects every other
        /// element, then raises OnTodoSelected.
        /// </summary>
        void OnSelected(ToDoElement selectedTodo)
        {
            OnDeselectAll();
            foreach (ToDoElement element in mPhysicalTodo)
            {
                if (element != null && element != selectedTodo)
                    element.OnDeselect();
            }
            OnTodoSelected();
        }

        /// <summary>
        /// Does nothing while a TutorialPlayer instance exists.
        /// </summary>
        public void DeselectAllTodo()
        {
            if (TutorialPlayer.HasInstance)
                return;

            foreach (ToDoElement element in mPhysicalTodo)
            {
                if (element != null)
                    element.OnDeselect();
            }
        }

        public void DeselectAll(string destination)
        {
            switch (destination)
            {
                case "TodoView":
                case "all":
                    DeselectAllTodo();
                    break;
            }
        }

        /// <summary>
        /// First element in slot order that can be completed, skipping time walls; null if none
        /// qualifies.
        /// </summary>
        public ToDoElement GetNextTodoToBeCompleted()
        {
            foreach (ToDoElement element in mPhysicalTodo)
            {
                if (element.CanBeCompleted() && (!(element is TodoTimewall)))
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for positions at or past the element count.
        /// </summary>
        public ToDoElement GetToDo(int order)
        {
            if (order < mPhysicalTodo.Count)
            {
                return mPhysicalTodo[order];
            }

            return null;
        }
        #endregion

        #region STATE CLASSES

        /// <summary>
        /// Base for the view's states: EnterState runs once on ChangeState, Update runs each frame
        /// from UpdateCurrentState, and LeaveState runs before the next state enters. Subclasses
        /// set mParent in their constructors.
        /// </summary>
        public abstract class ViewState
        {

            protected TodoView mParent;

            protected ViewState()
            {

            }

            public virtual void EnterState()
            {
            }

            public virtual void LeaveState()
            {
            }

            public virtual void Update()
            {
            }
        }

        public class BeginningState : ViewState
        {

            public BeginningState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.PlayBeginningAnimation();
            }
        }

        /// <summary>
        /// The only state with per-frame work: each frame it asks UpdateTodo for the next change,
        /// and entering it restarts the inactivity countdown.
        /// </summary>
        public class IdleState : ViewState
        {

            public IdleState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.OnTodoElementTouch();
            }

            public override void Update()
            {
                mParent.UpdateTodo();
            }
        }

        /// <summary>
        /// Entered from UpdateTodo; AddTodo returns to idle either directly or through the fade-in
        /// coroutine.
        /// </summary>
        public class AddingTodoState : ViewState
        {

            public AddingTodoState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.AddTodo();
            }
        }

        public class AddingConsumableState : ViewState
        {

            public AddingConsumableState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.AddConsumable();
            }
        }

        /// <summary>
        /// RemoveTodo returns to idle directly or at the end of the complete, fade-out and
        /// reorganize chain.
        /// </summary>
        public class RemovingTodoState : ViewState
        {

            public RemovingTodoState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.RemoveTodo();
            }
        }

        public class RemovingConsumableState : ViewState
        {

            public RemovingConsumableState(TodoView parent)
                : base()
            {
                mParent = parent;
            }

            public override void EnterState()
            {
                mParent.RemoveConsumable();
            }
        }
        #endregion
    }
}
