using System.Collections.Generic;
using ArticyEngine.Structures;

namespace ArticyEngine
{
	/// <summary>
	/// One line of a dialog: who says it to whom, its text and emotion, and the vignettes shown with it.
	/// </summary>
	public interface IArticySubDialog : IArticyObject
	{
		string TechnicalName { get; }
		string Text { get; }
		Access.Base.Reference Speaker { get; }
		ReferenceStrip Listeners { get; }
		sbyte Emotion { get; }
		ReferenceStrip Vignettes { get; }
		string VignetteName1 { get; }
		string VignetteName2 { get; }

		string GetSpeakerTechnicalName();
		List<string> GetListenersTechnicalName();
		List<Vignette> GetVignetteList();
		List<Entity> GetVignettes();
	}
}
