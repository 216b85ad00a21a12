/*
 * Exposes dialog operations as static methods that forward unchanged to one IApplicationStrategy
 * instance. The static constructor installs DexterDialogApplicationStrategy before first use, and
 * because the setter is private, callers cannot swap it. Every result, including nulls and
 * placeholder names, comes straight from that strategy.
 */
using System;
using System.Collections.Generic;
using ArticyEngine;
using CoreEngine.BundleManager;
using Dialog;
using DexterUtils;
using UnityEngine;

public static class DialogHelper
{
	/// <summary>
	/// Contract for the game-specific side of dialog handling: text, speaker and listener info,
	/// asset loading, sub-dialog listing, emotions and the end-of-dialog step.
	/// </summary>
	public interface IApplicationStrategy
	{
		DialogData CurrentDialog { get; }

		string GetDialogText(IArticySubDialog subDialog);
		CharacterNameInfo GetSpeakerNameInfo(IArticySubDialog subDialog);
		bool GetSpeakerSymmetric(IArticySubDialog subdialog);
		CharacterNameInfo GetListenerNameInfo(IArticySubDialog subDialog);
		bool GetListenerSymmetric(IArticySubDialog subdialog);

		T LoadAsset<T>(string name) where T : UnityEngine.Object;
		T InstantiateAsset<T>(string name) where T : UnityEngine.Object;

		IList<IArticySubDialog> GetDialogContents(IArticyObject articyObject);

		void LaunchBloodSampleSequence(Action onComplete);
		void Finish();
		string GetEmotion(IArticySubDialog subDialog);
	}

	/// <summary>
	/// Holds the single strategy that every static member delegates to; it is set once in the
	/// static constructor.
	/// </summary>
	private static IApplicationStrategy ApplicationStrategy { get; set; }

	static DialogHelper()
	{
		ApplicationStrategy = new DexterDialogApplicationStrategy();
	}

	/// <summary>
	/// Reads through to the strategy on each access, so it is never a cached value.
	/// </summary>
	public static DialogData CurrentDialog
	{
		get { return ApplicationStrategy.CurrentDialog; }
	}

	public static string GetDialogText(IArticySubDialog subDialog)
	{
		return ApplicationStrategy.GetDialogText(subDialog);
	}

	public static CharacterNameInfo GetSpeakerNameInfo(IArticySubDialog subDialog)
	{
		return ApplicationStrategy.GetSpeakerNameInfo(subDialog);
	}

	public static bool GetSpeakerSymmetric(IArticySubDialog subDialog)
	{
		return ApplicationStrategy.GetSpeakerSymmetric(subDialog);
	}

	public static CharacterNameInfo GetListenerNameInfo(IArticySubDialog subDialog)
	{
		return ApplicationStrategy.GetListenerNameInfo(subDialog);
	}

	public static bool GetListenerSymmetric(IArticySubDialog subDialog)
	{
		return ApplicationStrategy.GetListenerSymmetric(subDialog);
	}

	public static T LoadAsset<T>(string name) where T : UnityEngine.Object
	{
		return ApplicationStrategy.LoadAsset<T>(name);
	}

	/// <summary>
	/// Unlike LoadAsset, returns a new instance of the loaded asset, or null if loading failed.
	/// </summary>
	public static T InstantiateAsset<T>(string name) where T : UnityEngine.Object
	{
		return ApplicationStrategy.InstantiateAsset<T>(name);
	}

	public static IList<IArticySubDialog> GetDialogContents(IArticyObject articyObject) 
	{
		return ApplicationStrategy.GetDialogContents( articyObject );
	}

	public static void LaunchBloodSampleSequence(Action onComplete)
	{
		ApplicationStrategy.LaunchBloodSampleSequence( onComplete );
	}

	/// <summary>
	/// Call this when a dialog ends; the strategy decides which scene comes next.
	/// </summary>
	public static void Finish()
	{
		ApplicationStrategy.Finish();
	}

	public static string GetEmotion( IArticySubDialog subDialog )
	{
		return ApplicationStrategy.GetEmotion( subDialog );
	}
}
