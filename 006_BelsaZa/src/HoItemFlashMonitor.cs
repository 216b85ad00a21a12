using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is in charge of listening all HO item word
/// when the flash show, this class communicate with the 
/// desired object to teh badge play.
/// </summary>
public class HoItemFlashMonitor : MonoBehaviour
{
	const string BigAnimName = "Items_Found_Apparition_Big";

	[SerializeField] 
	private List<HoWordBox> mWordBoxList;

	[SerializeField] 
	private List<HoWordBox> mBigWordBoxList;

	[SerializeField] 
	private GameObject mWordBoxBackground;

	[SerializeField] 
	private GameObject mBigWordBoxBackground;

	/// <summary>
	/// Setup the boxes for the label count of the scene
	/// and hide the background when the finding is completed
	/// </summary>
	public void Start()
	{
		// Scenes with exactly 3 labels use the big boxes; any other count falls back to the 6-box
		// layout.
		if (HiddenObjectSceneController.LabelCount == 3)
			SetupFor3Boxes ();
		else
			SetupFor6Boxes ();

		HiddenObjectSceneController.RegisterOnFindingObjectCompleted(this.HideBackground);

	}

    public void FlashItem(int item)
    {
		mWordBoxList [item].PlayFlash ();
    }

	public void HideWordBoxBackground()
	{
		// This tests for 6 while HideBackground tests for 3, so a count other than 3 or 6 hides a
		// different background here than there.
		if (HiddenObjectSceneController.LabelCount == 6)
			mWordBoxBackground.SetActive (false);
		else
			mBigWordBoxBackground.SetActive (false);
	}

	void SetupFor3Boxes()
	{
		mBigWordBoxBackground.SetActive (true);
		// After this, FlashItem indexes into the big box list, so item must be below its count.
		mWordBoxList = mBigWordBoxList;
		Animation anim = gameObject.GetComponent<Animation> ();
		// Makes the big appearance clip the default one, so a plain Play on this Animation uses
		// it.
		anim.clip = anim[BigAnimName].clip;
	}

	void SetupFor6Boxes()
	{
		mWordBoxBackground.SetActive(true);
	}

	void HideBackground()
	{
		if (HiddenObjectSceneController.LabelCount == 3)
			mBigWordBoxBackground.SetActive (false);
		else
			mWordBoxBackground.SetActive (false);
	}
}
