using System;
using System.IO;
using Access;
using ArticyEngine;
using ArticyEngine.Structures;
using BelsaZa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part006
{
	/// <summary>
	/// Case progression: each dialog of a chapter brings its share of the chapter (recorded for the
	/// progress panel in the user's CurrentProgressionType); once the chapter's star wall is passed
	/// the case's save moves to the next chapter when the case scene loads again.
	/// </summary>
	[Collection("Engine")]
	public class CaseProgressionTests : IDisposable
	{
		public CaseProgressionTests()
		{
			TestEngine.Reset("CaseProgressionTests");
			ObjectStore.Clear();
			ArticyWrapper.Init(false);
		}

		public void Dispose()
		{
			TestEngine.WaitForSaves();
		}

		static ObjectData Add(uint id, ushort template, params uint[] outputs)
		{
			var data = new ObjectData { ObjectId = id, PrototypeId = template, TechnicalName = "Obj" + id };
			data.Outputs.AddRange(outputs);
			ObjectStore.Add(data);
			return data;
		}

		[Fact]
		public void DialogsFillTheChapterAndThePassedWallMovesTheCaseToTheNextChapter()
		{
			// Chapter 1: two dialogs, then the wall; chapter 2 starts with a third dialog.
			Add(1, BaseDialogue.TemplateId, 2);
			Add(2, BaseDialogue.TemplateId, 3);
			Add(3, BaseStarsWall.TemplateId, 4);
			Add(4, BaseDialogue.TemplateId);
			ArticyWrapper.SetupRepository("Case_A", true);

			var user = TestGame.Start();
			new GameObject("NavigationController").AddComponent<NavigationController>();
			NavigationController.CurrentCase = "Case_A";
			CaseProgressionUtils.CurrentProgress = 0f;
			CaseProgressionUtils.IsDirty = true;
			CaseProgressionUtils.CalculProgressionPercent();

			CaseProgressionUtils.CurrentProgress += CaseProgressionUtils.ProgressPadding;
			Assert.Equal(50f, CaseProgressionUtils.CurrentProgress);
			Assert.Equal((int)CaseProgressType.ChapterInProgress, user.CurrentProgressionType.Get());

			CaseProgressionUtils.CurrentProgress += CaseProgressionUtils.ProgressPadding;
			Assert.Equal((int)CaseProgressType.ChapterCompleted, user.CurrentProgressionType.Get());

			foreach (uint id in new uint[] { 1, 2, 3 })
			{
				ArticyWrapper.CompleteFragment(new Entity(new Access.Interop.Native.Reference(id)));
			}
			CaseProgressionUtils.IsDirty = true;
			CaseProgressionUtils.CalculProgressionPercent();

			Assert.Equal(2, user.GetCaseData("Case_A").CurrentChapter.Get());
			Assert.Equal(0f, CaseProgressionUtils.CurrentProgress);
			Assert.Equal(100f, CaseProgressionUtils.ProgressPadding);
		}
	}
}
