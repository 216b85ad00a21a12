using UnityEngine;

namespace Minigames
{
	/// <summary>
	/// One level of a minigame family, the object loaded for a minigame task: it holds the family's
	/// minigame (mMinigame, a prefab or a child) and the level data (mRLD). At Awake it becomes the
	/// object "Minigames.&lt;MinigameName&gt;" holding the live minigame "&lt;minigame type name&gt;",
	/// and hands it the level data with the remote preset values applied.
	/// </summary>
	public abstract class BaseInstance<TMinigame, TRLD> : MonoBehaviour
		where TMinigame : BaseMinigame<TRLD>
		where TRLD : MinigamePreset
	{
		[SerializeField]
		protected GameObject mMinigame;

		[SerializeField]
		protected TRLD mRLD;

		public abstract string MinigameName { get; }

		protected virtual void Awake()
		{
			gameObject.name = "Minigames." + MinigameName;

			if (!mMinigame.transform.IsChildOf(transform))
			{
				mMinigame = Instantiate(mMinigame) as GameObject;
				mMinigame.transform.SetParent(transform, false);
			}
			mMinigame.name = typeof(TMinigame).Name;

			Internal.BaseMinigame.ApplyPreset(mRLD);
			mMinigame.GetComponent<TMinigame>().RLDData = mRLD;
		}
	}
}
