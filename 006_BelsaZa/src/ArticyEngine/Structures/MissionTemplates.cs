using System.Collections.Generic;
using Access.Interop.Native;

namespace ArticyEngine.Structures
{
	/// <summary>
	/// A case of the world map.
	/// </summary>
	public class BaseCase : TemplateEntity
	{
		public const ushort TemplateId = 1;

		public BaseCase(Reference reference) : base(reference) { }

		public string CaseName { get { return GetText("CaseName"); } }
	}

	/// <summary>
	/// A hidden-object scene of a case.
	/// </summary>
	public class BaseHiddenObjectScene : TemplateEntity
	{
		public const ushort TemplateId = 2;

		public BaseHiddenObjectScene(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Position { get { return GetSByte("Position"); } }
		public sbyte Side { get { return GetSByte("Side"); } }
	}

	/// <summary>
	/// A hidden-object scene played for the clues it lists.
	/// </summary>
	public class BaseHiddenClue : TemplateEntity
	{
		public const ushort TemplateId = 3;

		public BaseHiddenClue(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Position { get { return GetSByte("Position"); } }
		public sbyte Side { get { return GetSByte("Side"); } }
		public ReferenceStrip Tutorials { get { return GetStrip("Tutorials"); } }

		public List<Entity> GetClues()
		{
			return GetEntities("Clues");
		}
	}

	/// <summary>
	/// A wall opened with stars.
	/// </summary>
	public class BaseStarsWall : TemplateEntity
	{
		public const ushort TemplateId = 4;

		public BaseStarsWall(Reference reference) : base(reference) { }

		public sbyte Side { get { return GetSByte("Side"); } }
		public string WallID { get { return GetText("WallID"); } }
		public ReferenceStrip Tutorials { get { return GetStrip("Tutorials"); } }
	}

	/// <summary>
	/// A wall opened after a wait.
	/// </summary>
	public class BaseTimeWall : TemplateEntity
	{
		public const ushort TemplateId = 5;

		public BaseTimeWall(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Side { get { return GetSByte("Side"); } }
		public sbyte Type { get { return GetSByte("Type"); } }
		public string WallID { get { return GetText("WallID"); } }
		public ReferenceStrip Tutorials { get { return GetStrip("Tutorials"); } }
	}

	/// <summary>
	/// A video played between tasks.
	/// </summary>
	public class BaseCinematic : TemplateEntity
	{
		public const ushort TemplateId = 6;

		public BaseCinematic(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public string VideoName { get { return GetText("VideoName"); } }
	}

	/// <summary>
	/// The wall that leads to the next case.
	/// </summary>
	public class NextCase : TemplateEntity
	{
		public const ushort TemplateId = 7;

		public NextCase(Reference reference) : base(reference) { }

		public sbyte Side { get { return GetSByte("Side"); } }
		public string WallID { get { return GetText("WallID"); } }
		public ReferenceStrip Tutorials { get { return GetStrip("Tutorials"); } }
	}

	/// <summary>
	/// A step that sends the player to another scene.
	/// </summary>
	public class JumpToScene : TemplateEntity
	{
		public const ushort TemplateId = 8;

		public JumpToScene(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Scene { get { return GetSByte("Scene"); } }
		public ReferenceStrip Tutorials { get { return GetStrip("Tutorials"); } }
	}

	/// <summary>
	/// A minigame task.
	/// </summary>
	public class Minigame : TemplateEntity
	{
		public const ushort TemplateId = 9;

		public Minigame(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Side { get { return GetSByte("Side"); } }
		public string WallID { get { return GetText("WallID"); } }
		public sbyte MinigameType { get { return GetSByte("MinigameType"); } }
		public ReferenceStrip InputObjects { get { return GetStrip("InputObjects"); } }
		public ReferenceStrip OutputObjects { get { return GetStrip("OutputObjects"); } }
		public string ToDoDetailsOverride { get { return GetText("ToDoDetailsOverride"); } }
		public string ToDoSummaryOverride { get { return GetText("ToDoSummaryOverride"); } }
	}

	/// <summary>
	/// Only the corrected state is named; any other value is an open breaking change.
	/// </summary>
	public enum BreakingChangeState
	{
		Corrected = 1
	}

	/// <summary>
	/// A mark in the flow where content changed; it carries a resource adjustment.
	/// </summary>
	public class BreakingChange : TemplateEntity
	{
		public const ushort TemplateId = 10;

		public BreakingChange(Reference reference) : base(reference) { }

		public int ResourceType { get { return GetInt("ResourceType"); } }
		public int ResourceValue { get { return GetInt("ResourceValue"); } }
		public BreakingChangeState BreakingChangeState { get { return (BreakingChangeState)GetInt("BreakingChangeState"); } }
	}

	/// <summary>
	/// The list of characters a case brings in; it needs no player action.
	/// </summary>
	public class IncludedCharacters : TemplateEntity
	{
		public const ushort TemplateId = 11;

		public IncludedCharacters(Reference reference) : base(reference) { }
	}

	/// <summary>
	/// A jump node of the flow. Its id is the one the game's cheat queries.
	/// </summary>
	public class Jump : TemplateEntity
	{
		public const ushort TemplateId = 65520;

		public Jump(Reference reference) : base(reference) { }
	}

	/// <summary>
	/// Any flow fragment seen through its description (see ArticyWrapper.ConvertArticyType).
	/// </summary>
	public class FlowFragmentExtension : TemplateEntity
	{
		public FlowFragmentExtension(Reference reference) : base(reference) { }

		public string Description { get { return GetText("Description"); } }
	}

	/// <summary>
	/// A tutorial attached to a task; the game also builds one in code with no stored object.
	/// </summary>
	public class Tutorial : TemplateEntity
	{
		public Tutorial() : this(new Reference(Reference.EmptyId)) { }

		public Tutorial(Reference reference) : base(reference)
		{
			PointingHand = GetSByte("PointingHand");
			FocusHalo = GetSByte("FocusHalo");
		}

		public string Explanation { get { return GetText("Explanation"); } }
		public sbyte PointingHand { get; set; }
		public sbyte FocusHalo { get; set; }
		public string TargetObjectAssetName { get { return GetText("TargetObjectAssetName"); } }
		public sbyte Type { get { return GetSByte("Type"); } }
	}

	/// <summary>
	/// A character entity.
	/// </summary>
	public class BaseCharacter : TemplateEntity
	{
		public enum SexType
		{
			Male,
			Female
		}

		public BaseCharacter(Reference reference) : base(reference) { }

		public BaseCharacter(Access.Base.Reference reference) : base(reference.Ref) { }

		public SexType Sex { get { return (SexType)GetInt("Sex"); } }
		public string CharacterName { get { return GetText("CharacterName"); } }
		public sbyte IsSymetric { get { return GetSByte("IsSymetric"); } }
	}
}
