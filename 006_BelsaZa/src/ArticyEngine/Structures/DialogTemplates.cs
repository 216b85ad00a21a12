/*
 * Typed views of the story store's dialogs and dialog lines: each class wraps a Reference and
 * reads its template properties by name through TemplateEntity, so a property the object lacks
 * reads as null or 0. Dialogs share DialogTemplate and lines share DialogueFragmentTemplate, which
 * implement IArticyDialog and IArticySubDialog; most subclasses add only a TemplateId constant
 * naming their template.
 */
using System.Collections.Generic;
using Access.Interop.Native;

namespace ArticyEngine.Structures
{
	/// <summary>
	/// Members shared by the dialog templates.
	/// </summary>
	public abstract class DialogTemplate : TemplateEntity, IArticyDialog
	{
		protected DialogTemplate(Reference reference) : base(reference) { }

		public string FragmentName { get { return GetText("FragmentName"); } }
		public sbyte Side { get { return GetSByte("Side"); } }
		public sbyte DialogType { get { return GetSByte("DialogType"); } }
		public string WallID { get { return GetText("WallID"); } }
		public Access.Base.Reference TodoReference { get { return GetReference("TodoReference"); } }

		/// <summary>
		/// The names of the places the dialog is set in, front first; a new list on each call.
		/// </summary>
		public List<string> GetBackgrounds()
		{
			// Only each entity's Name is kept from the deserialized Backgrounds strip.
			return GetEntities("Backgrounds").ConvertAll(entity => entity.Name);
		}
	}

	public class BaseDialogue : DialogTemplate
	{
		public const ushort TemplateId = 20;

		public BaseDialogue(Reference reference) : base(reference) { }

		public string TodoSuffix { get { return GetText("TodoSuffix"); } }
	}

	public class ExaminationDialog : DialogTemplate
	{
		public const ushort TemplateId = 21;

		public ExaminationDialog(Reference reference) : base(reference) { }

		public string TodoSuffix { get { return GetText("TodoSuffix"); } }
	}

	public class KillDialog : DialogTemplate
	{
		public const ushort TemplateId = 22;

		public KillDialog(Reference reference) : base(reference) { }
	}

	public class MeetingDialog : DialogTemplate
	{
		public const ushort TemplateId = 23;

		public MeetingDialog(Reference reference) : base(reference) { }
	}

	public class ArrestDialog : DialogTemplate
	{
		public const ushort TemplateId = 24;

		public ArrestDialog(Reference reference) : base(reference) { }
	}

	/// <summary>
	/// A dialogue container of the story.
	/// </summary>
	public class Dialogue : DialogTemplate
	{
		public const ushort TemplateId = 25;

		public Dialogue(Reference reference) : base(reference) { }
	}

	public class BaseDialogueDialogue : Dialogue
	{
		/// <summary>
		/// new hides Dialogue.TemplateId, so BaseDialogueDialogue.TemplateId is 26 while
		/// Dialogue.TemplateId stays 25; a const is bound to the type written, not to the object's
		/// runtime type.
		/// </summary>
		public new const ushort TemplateId = 26;

		public BaseDialogueDialogue(Reference reference) : base(reference) { }
	}

	public class KillDialogDialogue : Dialogue
	{
		public new const ushort TemplateId = 27;

		public KillDialogDialogue(Reference reference) : base(reference) { }
	}

	/// <summary>
	/// Members shared by the dialog lines. Technical name and text can be set on a line built in
	/// code; a stored line reads them from the store.
	/// </summary>
	public abstract class DialogueFragmentTemplate : TemplateEntity, IArticySubDialog
	{
		/// <summary>
		/// Both stay null until set; while null, the getters read the stored property.
		/// </summary>
		private string mTechnicalName;
		private string mText;

		protected DialogueFragmentTemplate(Reference reference) : base(reference) { }

		/// <summary>
		/// new hides the inherited TechnicalName instead of overriding it: a set value is seen only
		/// through this type or IArticySubDialog, while code holding the line as an Entity gets the
		/// stored name. Setting null goes back to the stored name.
		/// </summary>
		public new string TechnicalName { get { return mTechnicalName ?? base.TechnicalName; } set { mTechnicalName = value; } }
		/// <summary>
		/// A set Text wins over the stored "Text" property until null is set again.
		/// </summary>
		public string Text { get { return mText ?? GetText("Text"); } set { mText = value; } }
		public Access.Base.Reference Speaker { get { return GetReference("Speaker"); } }
		public ReferenceStrip Listeners { get { return GetStrip("Listeners"); } }
		public sbyte Emotion { get { return GetSByte("Emotion"); } }
		public ReferenceStrip Vignettes { get { return GetStrip("Vignettes"); } }
		public string VignetteName1 { get { return GetText("VignetteName1"); } }
		public string VignetteName2 { get { return GetText("VignetteName2"); } }

		public string GetSpeakerTechnicalName()
		{
			// Speaker goes through GetReference, which also accepts a bare object id; its target
			// is wrapped in a new Entity only to read its technical name.
			return new Entity(Speaker.Ref).TechnicalName;
		}

		public List<string> GetListenersTechnicalName()
		{
			return GetEntities("Listeners").ConvertAll(entity => entity.TechnicalName);
		}

		public List<Vignette> GetVignetteList()
		{
			// This reads the same Vignettes strip as GetVignettes, deserialized as Vignette
			// instead of plain Entity.
			return Vignettes.Deserialize<Vignette>();
		}

		public List<Entity> GetVignettes()
		{
			return GetEntities("Vignettes");
		}
	}

	/// <summary>
	/// A plain dialogue line (a line whose template is none of the ones below).
	/// </summary>
	public class DialogueFragment : DialogueFragmentTemplate
	{
		public DialogueFragment(Reference reference) : base(reference) { }
	}

	public class SubDialogDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 30;

		/// <summary>
		/// A line bound to Reference.EmptyId rather than to a stored object; TechnicalName and Text
		/// can then be given through their setters.
		/// </summary>
		public SubDialogDialogueFragment() : this(new Reference(Reference.EmptyId)) { }

		public SubDialogDialogueFragment(Reference reference) : base(reference) { }
	}

	public class SubDialogBackDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 31;

		public SubDialogBackDialogueFragment(Reference reference) : base(reference) { }
	}

	public class TextoDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 32;

		public TextoDialogueFragment(Reference reference) : base(reference) { }
	}

	public class PhoneCallDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 33;

		public PhoneCallDialogueFragment(Reference reference) : base(reference) { }
	}

	public class KillAnimDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 34;

		public KillAnimDialogueFragment(Reference reference) : base(reference) { }
	}

	public class KillZoomOutDialogueFragment : DialogueFragmentTemplate
	{
		public const ushort TemplateId = 35;

		public KillZoomOutDialogueFragment(Reference reference) : base(reference) { }
	}
}
