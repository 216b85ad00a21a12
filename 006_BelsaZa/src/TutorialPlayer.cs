/*
 * Plays a sequence of tutorials one at a time through a single static instance, locking input
 * while they run. A PlayTutorials overload builds the instance, turns the data into a queue of
 * Tutorial objects, and starts the first. Each tutorial's completion calls back into
 * TutorialCompleted, which either plays the next one or ends the sequence. At the end it unlocks
 * input, runs the end callback and clears the instance so a new sequence can start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPlayer
{
    private Queue<Tutorial> mTutorials;
    private ITutorialSceneController mController;

    /// <summary>
    /// A no-op starting value lets TutorialCompleted invoke this without a null check.
    /// </summary>
    private Action mOnTutorialSequenceEnd = () => { /* Default value to avoid null test */};

    private TutorialPlayer(ITutorialSceneController controller)
    {
        mController = controller;
    }

    private static TutorialPlayer mInstance = null;
    public static bool HasInstance
    {
        get { return (mInstance != null); }
    }


    public static void PlayTutorials(TaskData data, ITutorialSceneController controller, Action onTutorialSequenceEnd = null)
    {
        // With no tutorials, the end callback runs at once and no instance is created.
        if (data != null && data.HasTutorial)
        {
            CreateInstance(controller, onTutorialSequenceEnd);
            mInstance.ProcessTutorials(data.GetTutorials());
        }
        else
        {
            if (onTutorialSequenceEnd != null)
            {
                onTutorialSequenceEnd();
            }
        }
    }

    public static void PlayTutorials(IList<TutorialData> data, ITutorialSceneController controller, Action onTutorialSequenceEnd = null)
    {
        if ( data != null )
        {
            CreateInstance(controller, onTutorialSequenceEnd);
            mInstance.ProcessTutorials(data);
        }
        else
        {
            if ( onTutorialSequenceEnd != null )
            {
                onTutorialSequenceEnd();
            }
        }
    }

    private static void CreateInstance(ITutorialSceneController controller, Action onTutorialSequenceEnd = null)
    {
        // A leftover instance means an earlier sequence never reached its end; it is dropped and
        // replaced.
        if (mInstance != null)
        {
            Debug.LogError("Tutorials seem to be already playing at this point. Resetting Tutorial Player.");
            mInstance = null;
        }

        mInstance = new TutorialPlayer(controller);
        // The callback is added to the no-op default with +=, so both run at the end.
        mInstance.RegisterOnTutorialSequenceEnd(onTutorialSequenceEnd ?? (() => { /* Default value to avoid null test */}));
    }

    void ProcessTutorials(IList<TutorialData> tutorials)
    {
        if (tutorials != null)
            CreateAndRegisterTutorials(tutorials);

        LockInputs();

        // If the factory returned null for every entry, the queue is empty and the sequence ends
        // at once, unlocking input right after locking it.
        if (mTutorials.Count > 0)
        {
            PlayNextTutorial();
        }
        else
        {
            TutorialCompleted();
        }
    }

    void PlayNextTutorial()
    {
        // Dequeuing before Play keeps the queue count equal to the tutorials still left when this
        // one completes.
        mTutorials.Dequeue().Play();
    }

    void CreateAndRegisterTutorials(IList<TutorialData> tutorials)
    {
        mTutorials = new Queue<Tutorial>();

        foreach (TutorialData data in tutorials)
        {
            Tutorial t = TutorialFactory.CreateTutorial(data, mController);
            if (t != null)
            {
                t.RegisterOnCompleted(TutorialCompleted);
                mTutorials.Enqueue(t);
            }
        }
    }

    void TutorialCompleted()
    {
        if (mTutorials.Count > 0)
        {
            LockInputs();
            PlayNextTutorial();
        }
        else
        {
            // Input stays locked only when the first-time flow is complete and the scene is a
            // hidden-object scene.
            if (!FTUEUtils.IsFtueCompleted || !(mController is HiddenObjectSceneController))
            {
                UnlockInputs();
            }

            mOnTutorialSequenceEnd();

            // Clearing the instance makes HasInstance false.
            mInstance = null;
        }
    }

    void LockInputs()
    {
        LockInputManager.DisableGameplayInput();
        LockInputManager.DisableGUIInput(false);

        if (mController is HiddenObjectSceneController)
        {
            LockInputManager.LockAllHiddenObjects();
        }
    }

    void UnlockInputs()
    {
        LockInputManager.EnableGameplayInput();
        LockInputManager.EnableGUIInput(true);

        if (mController is HiddenObjectSceneController)
        {
            LockInputManager.RemoveFilterOnHiddenObject();
        }
    }

    public void RegisterOnTutorialSequenceEnd(Action callback)
    {
        mOnTutorialSequenceEnd += callback;
    }

    public void UnregisterOnTutorialSequenceEnd(Action callback)
    {
        mOnTutorialSequenceEnd -= callback;
    }

    public static bool MustWaitLevelUp(IList<TutorialData> tutos)
    {
        // True only for exactly one tutorial of type LEVEL_UP or IN_GAME_HIDDEN_OBJECT; for
        // example, two LEVEL_UP entries give false.
        return ( tutos != null && tutos.Count == 1 && ( tutos[0].Type == TutorialTrigger.LEVEL_UP || 
                                                        tutos[0].Type == TutorialTrigger.IN_GAME_HIDDEN_OBJECT ) );
    }
}
