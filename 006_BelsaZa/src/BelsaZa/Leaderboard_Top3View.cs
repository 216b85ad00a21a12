/*
 * Fills the top-3 leaderboard popup. It shows the score with thousands separators and a localized
 * comment built from the rank and the challenge or task name. It then picks the black or white
 * thumbnail. In a tournament the image arrives through a callback and is loaded from a local file
 * path by a coroutine.
 */
namespace BelsaZa
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	using Taldavex;
	using Taldavex.Unity;
	using CoreEngine;
	using Taldavex.Context;
	using Taldavex.Context.Presenters;
	using Taldavex.Context.DataFactories;
	using Taldavex.Context.Collections;
	using Taldavex.Context.Datas;
	using Taldavex.Core;
	using Taldavex.Context.Core;
	using Taldavex.Context.Messages;
	using Taldavex.IO;
	using CoreEngine.GlobalTasks.MiniGameViews.Leaderboard;

	[GUIAttribute(typeof(Leaderboard_Top3Presenter))]
	public class Leaderboard_Top3View : GUIBaseView, ILeaderboard_Top3View
	{
		[SerializeField] public Text Text;
		[SerializeField] public Image Image;
		[SerializeField] public Thumbnail BlackThumbnail;
		[SerializeField] public Thumbnail WhiteThumbnail;
		[SerializeField] public Text ScoreText;
		private const string Top3Tag = "GUI_LEADERBOARD_TOP3_COMMENT";
		public override string SortingLayerName { get { return "GUI"; } }
		private Leaderboard_Top3Presenter Presenter { get { return mPresenter as Leaderboard_Top3Presenter; } }

		public void OnCloseClicked()
		{
			Presenter.Close();
		}

		public void OnShareClicked()
		{
			Presenter.Share();
		}

		public void Init(int rank, long score, TaskData hoTask)
		{
			// Assumes a ShareDeactivator component sits on the same GameObject.
			GetComponent<ShareDeactivator>().ForceDeactivation();
			ScoreText.text = MethodsExtension.ToStringWithThousandsSeparator(score);

			// The localized text receives the rank as {0} and the name as {1}. In a tournament
			// hoTask is not used, so it may be null.
			Text.text = string.Format(LocalizationManager.GetLocal(Top3Tag), rank, (NavigationController.IsTournament ? LocalizationManager.GetLocal("COMMUNITY_CHALLENGE_NAME") : LocalizationManager.GetLocal(hoTask.GetTechnicalName())));

			TaskData currentTaskData = NavigationController.CurrentTaskData;
			// Short-circuiting skips TaskSide in a tournament. Otherwise currentTaskData must be
			// non-null.
			if (NavigationController.IsTournament || currentTaskData.TaskSide == TaskData.Side.Black)
			{
				BlackThumbnail.gameObject.SetActive(true);

				if (NavigationController.IsTournament)
					TournamentUtils.GetTournamentImage(OnImageLoaded);
				else
					BlackThumbnail.SetHoTexture(hoTask.TaskName);

				BlackThumbnail.InitFlags(rank);
			}
			else
			{
				WhiteThumbnail.gameObject.SetActive(true);
				WhiteThumbnail.SetHoTexture(hoTask.TaskName);
				WhiteThumbnail.InitFlags(rank);
			}
		}

		/// <summary>
		/// Callback for the tournament image. The loading runs as a coroutine on this view.
		/// </summary>
		public void OnImageLoaded(string path)
		{
			StartCoroutine(loadingImage(path));
		}

		private IEnumerator loadingImage(string path)
		{
			WWW assets = new WWW("file:///" + path);
			// The request is polled once per frame, at end of frame, until it finishes.
			while (!assets.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			// The 0x0 texture is only a target, because LoadImageIntoTexture resizes it to the
			// image's dimensions.
			Texture2D texture = new Texture2D(0, 0);
			assets.LoadImageIntoTexture(texture);
			BlackThumbnail.SetTexture(texture);
		}
	}
}
