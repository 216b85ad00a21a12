/*
 * Tutorial step that focuses the first to-do on the investigation menu and waits for its start
 * button to be pressed. Play only waits for the level-up sequence to end; GUI input is then
 * disabled until tasks are available. At that point a full-screen halo fades in and the
 * start-press handler is registered. After the fade, the first to-do's rect and start button are
 * cached, the explanation plays, and input is filtered to the to-do, which is selected once per
 * frame until it reports selected. Its transition end brings the hand and outline to the start
 * button.
 */
using BelsaZa;
using CoreEngine;
using Taldavex.Promise;
using System.Collections;
using UnityEngine;

public class FocusTodoTutorial : Tutorial
{
    private InvestigationMenuController mController;

    private RectTransform mFocusedTodo;
    private GameObject mTodoStartButton;

    public FocusTodoTutorial(TutorialData data, InvestigationMenuController controller) : base(controller.TutorialBoxContainer)
    {
        mController = controller;
        InitializeValues(data);
        mExplanationBoxSide = TaskData.Side.Black;
    }

    #region Tutorial Implementation

    public override void Play()
    {
        mController.OnLevelUpEnded += DelayedPlay;
    }

    private void DelayedPlay()
    {
        mController.OnLevelUpEnded -= DelayedPlay;
        mController.TodoView.RegisterOnTasksAvailable(OnTaskAvailable);
        LockInputManager.DisableGUIInput(false);
    }

    private void OnTaskAvailable()
    {
        ShowFocusHalo();
        mController.RegisterOnStartPressed(OnTodoStartPressed);
    }

    #endregion Tutorial Implementation

    #region Register Events

    private void RegisterOnTodoEventsAndGetPositions(ToDoElement todo)
    {
        todo.TransitionCompletedEvent += FocusOnStartButton;
        mFocusedTodo = todo.GetComponent<RectTransform>();
        mTodoStartButton = todo.GetComponent<TodoInstantAction>().GetStartButton();
    }

    #endregion Register Events

    #region Halo

    private void ShowFocusHalo()
    {
        // Keeps the to-do view locked while the halo fades in; the lock is released at the end of
        // the fade-in handler.
        mController.TodoView.ForceLockInput = true;

        var haloModel = new TutorialHaloModel();
        GUIManager.ShowUI<TutorialHaloView>(haloModel, () => { }, false, mController.HaloMaskContainer, true, false, true).
                   ThenAsync<object>((TutorialHaloView haloView) =>
                   {
                       mController.TodoView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
                       mController.ResourcesView.GetComponent<Canvas>().sortingLayerName = FrontLayer;
                       FocusHaloController.InstantiateHalo(FocusHaloController.TagNone);
                       FocusHaloController.FocusDoneEvent += OnFocusHaloFadeInComplete;
                       return Deferred<object>.Success(null);
                   }).Done();
    }

    private void OnFocusHaloFadeInComplete()
    {
        // Caching must happen before FocusOnTodo, which filters input on mFocusedTodo.
        RegisterOnTodoEventsAndGetPositions(mController.GetToDo(0));
        base.Play();
        FocusOnTodo();
        FTUEUtils.FTUEData.ResourceStarsLearned.Set(true);
        mController.TodoView.ForceLockInput = false;
    }

    #endregion Halo

    #region Todo

    //First - Focus on todo - lock input
    private void FocusOnTodo()
    {
        // The fade-in subscription is removed here rather than in the fade-in handler itself.
        FocusHaloController.FocusDoneEvent -= OnFocusHaloFadeInComplete;
        LockInputOnTodo();
        CoroutineHelper.StartCoroutine(DelayedSelectTodo());
    }

    //Second - Wait until todo is unlocked and select it
    private IEnumerator DelayedSelectTodo()
    {
        var todo = mController.GetToDo(0).GetComponent<TodoInstantAction>();
        while (!todo.IsSelected())
        {
            todo.OnSelectWidget();
            yield return null;
        }
    }

    private void LockInputOnTodo()
    {
        mController.TodoView.IsActive = true;
        LockInputManager.EnableGUIInput(false);
        LockInputManager.FilterInputOnTarget(mFocusedTodo, true);
    }

    protected override void CompleteStep()
    {
        // Removes the input filter before base completion so input is no longer restricted to the
        // to-do.
        LockInputManager.RemoveFilterInputOnTarget();
        base.CompleteStep();
    }

    #endregion Todo

    #region Todo Play

    private void OnTodoStartPressed()
    {
        mController.UnregisterOnStartPressed(OnTodoStartPressed);
        // mFocusedTodo is still null if start is pressed before the halo fade-in has finished.
        if (mFocusedTodo != null)
        {
            mFocusedTodo.GetComponent<ToDoElement>().TransitionCompletedEvent -= FocusOnStartButton;
        }
        HideTouchingHand(false);
        CompleteStep();
    }

    //Wait for transition to complete and add outline to start button
    private void FocusOnStartButton()
    {
        ShowTouchingHand(new TutorialPointingHandModel.TutorialPointingConfig(mTodoStartButton.transform.position, true, mPointUpAngle, false, true, mArrowPointUpAngle), null);
        // The UV component is disabled, when present, before the outline material is swapped onto
        // the button image.
        if (mTodoStartButton.GetComponent<RectRelativeUV1>() != null)
        {
            mTodoStartButton.GetComponent<RectRelativeUV1>().enabled = false;
        }
        mTodoStartButton.GetComponent<UnityEngine.UI.Image>().material = mFocusedTodo.GetComponent<TodoInstantAction>().mSpriteOutlineForTutorials;
        // The pulsing trigger goes to the button's parent animator, and the to-do's own pulse is
        // stopped.
        mTodoStartButton.transform.parent.GetComponent<Animator>().SetTrigger(PulsingOutlineTrigger);
        mFocusedTodo.GetComponent<TodoInstantAction>().StopPulsingOutline();
    }

    #endregion Todo Play
}
