using UnityEngine;

namespace Minigames
{
	/// <summary>
	/// A minigame played on its level data (RLD), which derives from the family's preset: the preset
	/// values come from the remote config, the rest (sprites, positions) from the level.
	/// </summary>
	public abstract class BaseMinigame<TRLD> : Internal.BaseMinigame where TRLD : MinigamePreset
	{
		[SerializeField]
		private TRLD mRLDData;

		/// <summary>
		/// Set by the level's BaseInstance before Start; a minigame may swap in other data (a tutorial
		/// layout) at Start.
		/// </summary>
		public TRLD RLDData
		{
			get { return mRLDData; }
			set { mRLDData = value; }
		}

		/// <summary>
		/// The level data doubles as the preset: its uid names the difficulty.
		/// </summary>
		public override MinigamePreset Preset
		{
			get { return RLDData; }
		}

		protected override void Awake()
		{
			base.Awake();
			ApplyPreset(mRLDData);
		}
	}
}
