/*
 * Drives the stab minigame's bar. On Start it links itself to the parent minigame, which spawns
 * the zones into mFields, and it reads the bar size and wires the Win, Bonus and Lose delegates.
 * Each frame while the game runs it either resolves a click or refreshes which zone lies under the
 * cursor. A hit plays particles, reports completion, waits two seconds, plays the reverse
 * animation and ends the game. A miss removes or downgrades the bonus zone and pauses input for
 * about a second.
 */
using Minigames.KillStab;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillingBar : MonoBehaviour, ITutorialSceneController
{
    /// <summary>
    /// Taken from the rect height; the zones are laid out along this length.
    /// </summary>
    public float BarWidth;
    public float BarHeight;
    public List<KillingField> mFields;
    [SerializeField]
    private ParticleSystem mParticleSystem;
    [SerializeField]
    private KillingCursor mCursor;
    public Animator mAnimator;

    public bool MiniGameLose = false;
    public bool MiniGameWin = false;
    public bool MiniGamePaused = false;
    public bool MiniGameStarted = false;
    public bool MiniGameBonusWin = false;

    public Action Win;
    public Action Bonus;
    public Action Lose;
    public Action TutorialInit;
    public Action KillingAnimation;
    private KillStabMinigame MiniGameRef;

    [ContextMenu("Toggle")]
    public void ToggleBonus()
    {
        MiniGameBonusWin = !MiniGameBonusWin;
        print(MiniGameBonusWin);
    }

    [SerializeField]
    private GameObject mTutorialBoxContainer;

    public GameObject TutorialBoxContainer { get { return mTutorialBoxContainer; } }

    public void PlayTutorial()
    {
        // Runs while either FTUE stage is incomplete; the FTUE2 text is used once the first stage
        // is done.
        if (FTUEUtils.IsFtueCompleted == false || FTUEUtils.IsFtue2Completed == false)
        {
            mTutorialBoxContainer = TutorialContainer.GameObject;

            if (TutorialInit != null)
            {
                TutorialInit();
            }

            List<TutorialData> tutorials = new List<TutorialData>();
            string tutorial = LocalizationManager.GetLocal(FTUEUtils.IsFtueCompleted ? "KILL_KNIFE_FTUE2_TUTORIAL" : "KILL_KNIFE_FTUE1_TUTORIAL");
            TutorialData data = new TutorialData(tutorial, Tutorial.Type.KillDialog);
            Debug.Log(data.Explanation);
            tutorials.Add(data);
            TutorialPlayer.PlayTutorials(tutorials, this);
        }
    }

    private void Awake()
    {
        CanvasRefresh.ForceRefresh(this.GetComponentInParent<Canvas>());
    }

    private void Start()
    {
        MiniGameRef = GetComponentInParent<KillStabMinigame>();
        // Must be set before Spawn, which adds the created zones to this bar's mFields.
        MiniGameRef.MiniGame = this;
        MiniGameRef.Spawn();
        BarWidth = Mathf.Abs(GetComponent<RectTransform>().rect.height);
        BarHeight = Mathf.Abs(GetComponent<RectTransform>().sizeDelta.x);
        // Particle handlers are added first, so they run before the killing-animation handlers on
        // the same delegate.
        AddParticleEffect();
        SetActions();
        StartCoroutine(SetCanvasCameraCoroutine());
    }

    public void OnDestroy()
    {
        // Clears the delegates so the lambdas that capture this bar are released with it.
        Win = null;
        Bonus = null;
        Lose = null;
        TutorialInit = null;
        KillingAnimation = null;
    }

    private void SetActions()
    {
        Lose += MissClick;

        Win += () =>
        {
            StartCoroutine(PlayKillingAnimation());
        };


        Bonus += () =>
        {
            // Set before the coroutine so SetCompelete reports the bonus win.
            MiniGameBonusWin = true;
            StartCoroutine(PlayKillingAnimation());
        };
    }

    private IEnumerator PlayKillingAnimation()
    {
        MiniGameRef.SetCompelete();
        // Gives the hit effect two seconds before the reverse animation and the end-game callback.
        yield return new WaitForSeconds(2f);
        mAnimator.SetTrigger("Reverse");
        if (KillingAnimation != null)
        {
            KillingAnimation();
        }
        MiniGameRef.EndGame();
    }

    private void AddParticleEffect()
    {
        Win += () =>
        {
            mParticleSystem.Play();
        };

        Bonus += () => mParticleSystem.Play();
    }

    private void Update()
    {
        // All input stops once the game is won or lost, while paused after a miss, and before
        // StartGameplay.
        if (MiniGameLose || MiniGameWin == true || MiniGamePaused == true || !MiniGameStarted)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            // A click uses the Selected flags from the previous frame, because flags are only
            // refreshed on frames without a click.
            ClickAction();
        }
        else
        {
            foreach (var e in mFields)
            {
                e.Selected = e.IsSelected(mCursor.mPosition);
            }
        }
    }

    public void ClickAction()
    {
        // Normal zones are added to mFields before the bonus zone, so if both overlap the cursor
        // the normal zone is taken.
        var killingField = mFields.Find(e => e.Selected);
        if (killingField != null)
        {
            if (killingField is BonusKillingField)
            {
                Bonus();
                (killingField as BonusKillingField).PlayBonusAnimation();
            }
            else
            {
                Win();
                // A normal hit still removes or downgrades any bonus zone.
                RemoveBonus();
            }
            foreach (KillingField e in mFields)
            {
                e.Win();
            }
            SetWin();
        }
        else
        {
            Lose();
        }
    }
    public void MissClick()
    {
        RemoveBonus();
        // Started by name so the coroutine can be found as "Pause".
        StartCoroutine("Pause");
    }
    private void RemoveBonus()
    {
        var bonus = mFields.Find(e => e is BonusKillingField);
        if (bonus != null)
        {
            // The preset decides whether a missed bonus disappears or becomes a normal zone of the
            // same size and place.
            if (MiniGameRef.RLDData.mBonusDestroyable)
            {
                mFields.Remove(bonus);
                Destroy(bonus.gameObject);
            }
            else
            {
                MiniGameRef.UndoBonus(bonus);
            }
        }
    }
    public void SetLose()
    {
        MiniGameLose = true;
    }
    public void SetWin()
    {
        MiniGameWin = true;
    }

    public IEnumerator Pause()
    {
        // Waits until the end of the frame before pausing and blackening the zones.
        yield return new WaitForEndOfFrame();
        MiniGamePaused = true;
        foreach (var e in mFields)
        {
            e.MakeBlack();
        }
        mAnimator.SetTrigger("Miss");
        // One second of pause, after which Update accepts clicks again.
        yield return new WaitForSeconds(1);
        MiniGamePaused = false;
    }

	public void SetCanvasCamera()
	{
	}

    private IEnumerator SetCanvasCameraCoroutine()
    {

		// Loops until a main camera exists, then binds the root canvas to it and raises its depth
		// to 2.
		do
		{
			yield return new WaitForEndOfFrame();
		} while (Camera.main == null);
        Transform root = transform.root;
        Canvas gameObjectCanvas = root.GetComponent<Canvas>();
        gameObjectCanvas.worldCamera = Camera.main;

        Camera.main.depth = 2f;

        yield return null;
    }
}
