using Access.Interop.Native;

namespace ArticyEngine.Structures
{
	/// <summary>
	/// A place on the world map; its name is the case number it shows.
	/// </summary>
	public class Spot : TemplateEntity
	{
		public const ushort TemplateId = 40;

		public Spot(Reference reference) : base(reference) { }

		public float PositionX { get { return GetFloat("PositionX"); } }
		public float PositionY { get { return GetFloat("PositionY"); } }
	}

	/// <summary>
	/// The older form of the case order: one case name per line of its description.
	/// </summary>
	public class Location : TemplateEntity
	{
		public const ushort TemplateId = 41;

		public Location(Reference reference) : base(reference) { }

		public string Description { get { return GetText("Description"); } }
	}

	/// <summary>
	/// The case order of the world map: one line per case, alternatives separated by ';'.
	/// </summary>
	public class WorldMapOrderedCases : TemplateEntity
	{
		public const ushort TemplateId = 42;

		public WorldMapOrderedCases(Reference reference) : base(reference) { }

		public string OrderedCases { get { return GetText("OrderedCases"); } }
	}

	public static class StoryConfig
	{
		/// <summary>
		/// Keys of ArticyWrapper.GetNextFragments.
		/// </summary>
		public enum FragmentRef : ushort
		{
			NextCases = NextCase.TemplateId
		}
	}

	public static class DialogElements
	{
		/// <summary>
		/// Values of IArticyDialog.DialogType.
		/// </summary>
		public static class DialogType
		{
			public const sbyte DialogueEntry = 1;
		}
	}
}
