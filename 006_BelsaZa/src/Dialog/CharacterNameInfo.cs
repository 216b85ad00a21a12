using ArticyEngine.Structures;

namespace Dialog
{
	/// <summary>
	/// How a dialog names a character: the name its assets and controllers go by, and the name
	/// shown to the player. A default instance has empty names.
	/// </summary>
	public class CharacterNameInfo
	{
		public CharacterNameInfo() : this(string.Empty, string.Empty)
		{
		}

		public CharacterNameInfo(string assetName, string localizedName)
		{
			AssetName = assetName;
			LocalizedName = localizedName;
		}

		/// <summary>
		/// The character's asset name, and its shown name localized by its technical name.
		/// </summary>
		public CharacterNameInfo(BaseCharacter character, string technicalName)
			: this(character.CharacterName, LocalizationManager.GetLocal(technicalName))
		{
		}

		public string AssetName { get; private set; }

		public string LocalizedName { get; private set; }
	}
}
