/*
 * Supplies the game-specific behavior behind DialogHelper: it reads the current dialog from
 * NavigationController, turns Articy sub-dialog data into text, speaker and listener info,
 * symmetry flags and emotion names, and loads assets through AssetLoader. Finish hands control
 * back to navigation, either to the next queued scene or to the current case scene.
 */
using AccessCSAPI;
using ArticyEngine.Structures;
using CoreEngine.BundleManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using ArticyEngine;
using Dialog;
using DexterUtils;

public class DexterDialogApplicationStrategy : DialogHelper.IApplicationStrategy
{
	/// <summary>
	/// Assumes the current navigation task carries DialogData.
	/// </summary>
	public DialogData CurrentDialog
	{
		get { return (DialogData)NavigationController.CurrentTaskData; }
	}

	public string GetDialogText(IArticySubDialog subDialog)
	{
		// When localization is active inside the flow tool, the raw text is also written to
		// DialogController.Description, although the localized string is what gets returned.
		if ( !FlowToolUtils.NoLocale )
		{
			if ( FlowToolUtils.IsFlowTool )
			{
				DialogController.Description = subDialog.Text;
			}
		}

		if ( FlowToolUtils.NoLocale ) 
		{
			return subDialog.Text;
		}

		return LocalizationManager.GetLocal( subDialog.TechnicalName );
	}

	public CharacterNameInfo GetSpeakerNameInfo(IArticySubDialog subDialog)
	{
		// An ObjectId of UInt32.MaxValue is treated as no speaker, which yields a placeholder
		// name.
		if(subDialog.Speaker.Ref.ObjectId == UInt32.MaxValue)
			return new CharacterNameInfo("Invalid Character", "Invalid Character");

		return new CharacterNameInfo(new BaseCharacter(subDialog.Speaker), subDialog.GetSpeakerTechnicalName());
	}

	public bool GetSpeakerSymmetric(IArticySubDialog subDialog)
	{
		// A missing speaker counts as symmetric; otherwise any IsSymetric value above zero does.
		if(subDialog.Speaker.Ref.ObjectId == UInt32.MaxValue)
			return true;

		return new BaseCharacter(subDialog.Speaker).IsSymetric > 0;
	}

	public CharacterNameInfo GetListenerNameInfo(IArticySubDialog subDialog)
	{
		// Only the first listener is used; an empty list gives the placeholder.
		var listeners = subDialog.Listeners.Deserialize<BaseCharacter>();
		if(listeners.Count == 0)
			return new CharacterNameInfo("Invalid Character", "Invalid Character");

		return new CharacterNameInfo(listeners[0], subDialog.GetListenersTechnicalName()[0] );
	}

	public bool GetListenerSymmetric(IArticySubDialog subDialog)
	{
		var listeners = subDialog.Listeners.Deserialize<BaseCharacter>();

		// No listeners means not symmetric, the opposite of the missing-speaker case.
		if(listeners.Count == 0)
			return false;

		return subDialog.Listeners.Deserialize<BaseCharacter>()[0].IsSymetric > 0;
	}

	public T LoadAsset<T>(string name) where T : UnityEngine.Object
	{
		return AssetLoader.LoadAsset<T>(name);
	}

	public T InstantiateAsset<T>(string name) where T : UnityEngine.Object
	{
		T asset = AssetLoader.LoadAsset<T>(name);
		// Returns null instead of instantiating when the load yields nothing.
		return asset == null ? null : (T)UnityEngine.Object.Instantiate(asset);
	}

	public IList<IArticySubDialog> GetDialogContents(IArticyObject articyObject) 
	{
		return ArticyWrapper.GetDialogContents( articyObject as IArticyDialog, FlowToolUtils.NoLocale );
	}

	public void Finish()
	{
		if ( NavigationController.HasInstance )
		{
			// If no queued scene was loaded, falls back to reloading the case scene for the
			// current case.
			if ( !NavigationController.LoadNextQueuedScene() )
			{
				NavigationController.NextCaseName = NavigationController.CurrentCase;
				NavigationController.LoadScene( Scenes.CaseScene, new string[] { NavigationController.CurrentCase.GetBundleNameForCase() } );
			}
		}
	}

	public void LaunchBloodSampleSequence(Action onComlete)
	{
		if ( onComlete != null )
		{
			onComlete();
		}
	}

	public string GetEmotion(IArticySubDialog subDialog)
	{
		var emotionsDict = new Dictionary<SByte, String>() 
		{
			{ 1, "Neutral" },
			{ 2, "Angry" },
			{ 3, "Happy" },
			{ 4, "Wondering" },
			{ 5, "Surprised" },
			{ 6, "Sad" }
		};
		
		String value;
		// Codes outside 1 to 6 fall back to Neutral, so an Emotion of 0 or 7 both return
		// "Neutral".
		if (emotionsDict.TryGetValue(subDialog.Emotion, out value))
		{
			return value;
		}
		
		return emotionsDict[1];
	}

	private void LogError(String error) 
	{
		// The message is a warning under the flow tool and an error otherwise.
		if (!NavigationController.IsFlowTool)
		{
			Debug.LogError(error);
		}
		else
		{
			Debug.LogWarning(error);
		}
	}
}
