using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// MV IContainer demo.
/// </summary>
public interface MVPC_IContainerDemoView : IGUIView
{
	/// <summary>
	/// Mirrors the model's Dummy string.
	/// </summary>
	string Dummy { get; set; }
}
}
