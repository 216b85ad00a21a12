using Access.Interop.Native;
using ArticyEngine.Structures;

namespace ArticyEngine
{
	/// <summary>
	/// An object shown as a vignette beside a dialog line.
	/// </summary>
	public class Vignette : Entity
	{
		public Vignette(Reference reference) : base(reference) { }
	}

	public enum VignetteTypes
	{
		Indice,
		Proof,
		Info,
		Location,
		Suspect,
		Target,
		Victim
	}
}
