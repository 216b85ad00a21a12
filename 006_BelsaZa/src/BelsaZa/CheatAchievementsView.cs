/*
 * Debug screen that lists game achievements as widgets and lets a tester change them. Init, run by
 * the presenter when the view connects, stores the achievements, hooks the four buttons and spawns
 * one AchievementWidget per entry into mWidgets. An OnGUI panel adds a percentage stepper, a SET
 * button that lowers step targets and a MASTER button that completes everything. After a reset or
 * a completion the widgets are refreshed so they show the new data.
 */
namespace BelsaZa
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;

	[ GUIAttribute( typeof( CheatAchievementsPresenter ) )]
	public sealed class CheatAchievementsView : GUIBaseView, ICheatAchievementsView
	{
		[SerializeField] private GameObject mAchievementWidget = default;
		[SerializeField] private RectTransform mWidgetArea = default;
		[SerializeField] private Button mCloseButton = default;
		[SerializeField] private Button mResetAllButton = default;
		[SerializeField] private Button mReportButton = default;
		[SerializeField] private Button mSaveButton = default;

		private GameAchievements mGameAchievements;
		/// <summary>
		/// Widgets by achievement key; filled in InstantiateWidgets, walked by reset and complete,
		/// and cleared and set to null by Dispose.
		/// </summary>
		private Dictionary<string, AchievementWidget> mWidgets = new Dictionary<string, AchievementWidget>();
		private float mNextYPosition;
		private float mNextXPosition;
		private float mCurrentXPosition;
		/// <summary>
		/// Percentage that SET applies to the next unfinished step's target; moved in steps of 10
		/// and held in 0–100 by OnGUI.
		/// </summary>
		private int mAchievementAddedPercent = 100;
		private bool mDisposed = false;

		private CheatAchievementsPresenter Presenter
		{
			get
			{
				return mPresenter as CheatAchievementsPresenter;
			}
		}

		public void Init( GameAchievements gameAchievements )
		{
			this.mGameAchievements = gameAchievements;
			RegisterButtons();
			InstantiateWidgets( gameAchievements.Achievements );
		}

		void OnGUI()
		{
			// Clamping first pulls back a value that + or - pushed out of range before it is shown
			// or used, so 110 becomes 100.
			mAchievementAddedPercent = Mathf.Clamp( mAchievementAddedPercent, 0, 100 );

			GUI.Label( new Rect( 0, 50, 80, 50 ), "% completed:\n == " + mAchievementAddedPercent.ToString() + " ==" );

			if( GUI.Button(new Rect(0,100,30,20), "+" ) )
			{
				mAchievementAddedPercent += 10;
			}

			if( GUI.Button( new Rect( 40, 100, 30, 20 ), "-" ) )
			{
				mAchievementAddedPercent -= 10;
			}

			if( GUI.Button( new Rect( 0, 150, 80, 50 ), "SET" ) )
			{
				MakeAchievementsEasier();
			}

			if( GUI.Button( new Rect( 0, 220, 80, 50 ), "MASTER" ) )
			{
				CompleteAllAchievements();
			}
		}

		/// <summary>
		/// In each family only the first unfinished step whose target is above 1 is lowered, to
		/// target × percent / 100 capped at target − 1: a target of 10 at 50% gives 5, and at 100%
		/// gives 9. Repeated presses keep lowering that step until it completes or reaches 1.
		/// </summary>
		void MakeAchievementsEasier()
		{
			foreach( var achievmentFamily in AchievementManager.Instance.GetAchievementFamilies() )
			{
				var changed = achievmentFamily.Value;

				if( ! achievmentFamily.Value.FirstStepCompleted && achievmentFamily.Value.FirstStepAmountNeeded > 1 )
				{
					changed.FirstStepAmountNeeded = Mathf.Clamp( changed.FirstStepAmountNeeded * mAchievementAddedPercent / 100, 0, changed.FirstStepAmountNeeded - 1 );
				}
				else if( ! achievmentFamily.Value.SecondStepCompleted && achievmentFamily.Value.SecondStepAmountNeeded > 1 )
				{
					changed.SecondStepAmountNeeded = Mathf.Clamp( changed.SecondStepAmountNeeded * mAchievementAddedPercent / 100, 0, changed.SecondStepAmountNeeded - 1 );
				}
				else if( ! achievmentFamily.Value.ThirdStepCompleted && achievmentFamily.Value.ThirdStepAmountNeeded > 1 )
				{
					changed.ThirdStepAmountNeeded = Mathf.Clamp( changed.ThirdStepAmountNeeded * mAchievementAddedPercent / 100, 0, changed.ThirdStepAmountNeeded - 1 );
				}
			}
		}

		void CompleteAllAchievements()
		{
			foreach( var achievement in mGameAchievements.Achievements )
			{
				// Widgets are refreshed afterwards so the list shows the new progress.
				achievement.Value.RestoreProgress( 100.0f );
			}

			foreach( var achievement in mWidgets )
			{
				achievement.Value.Refresh();
			}
		}

		protected override void Dispose( bool disposing )
		{
			// mDisposed stops widgets being disposed and destroyed twice on repeated calls, but
			// base.Dispose still runs every time.
			if( !mDisposed )
			{
				if( mWidgets != null )
				{
					foreach( var widget in mWidgets )
					{
						widget.Value.Dispose();
						UnityEngine.Object.Destroy( widget.Value.gameObject );
					}
					mWidgets.Clear();
					mWidgets = null;
				}

				mDisposed = true;
			}

			base.Dispose( disposing );
		}

		private void InstantiateWidgets( Dictionary<string, Achievement> achievements )
		{
			if( achievements == null )
			{
				return;
			}

			foreach( var achievement in achievements )
			{
				GameObject newWidget = UnityEngine.Object.Instantiate(mAchievementWidget);

				
				// The prefab must carry an AchievementWidget on its root. Add throws on a key that
				// is already present, so Init must run only once per view.
				AchievementWidget newScript = newWidget.GetComponent<AchievementWidget>();
				newScript.Init( achievement.Value );

				mWidgets.Add( achievement.Key, newScript );

				PositionWidget( newWidget );

				newWidget.SetActive( true );
			}
		}

		private void RegisterButtons()
		{
			this.mCloseButton.onClick.AddListener( () =>
			{
				Presenter.Close();
			});

			this.mResetAllButton.onClick.AddListener( () =>
			{
				ResetAll();
			});

			// Report then closes the screen, while Save leaves it open.
			this.mReportButton.onClick.AddListener( () =>
			{
				mGameAchievements.Report();

				Presenter.Close();
			});

			this.mSaveButton.onClick.AddListener( () =>
			{
				mGameAchievements.Save();
			});
		}

		private void ResetAll()
		{
			AchievementManager.Instance.ResetAchievements();
			foreach( var widget in mWidgets )
			{
				widget.Value.Reset();
			}
		}

		private void PositionWidget( GameObject newObj )
		{
			var rt = newObj.transform as RectTransform;

			// Passing false for worldPositionStays keeps the prefab's local layout under the area.
			// Only the parent and scale are set here, not a position.
			rt.transform.SetParent( mWidgetArea, false );
			rt.transform.localScale = Vector3.one;
		}
	}
}
