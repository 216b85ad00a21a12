using System;
using BelsaZa;

namespace BelsaZa
{
/// <summary>
/// Worldmap last case presentation model.
/// </summary>
public interface IWorldmapLastCaseModel : IDisposable, IGUIModel
{
	/// <summary>
	/// Opens the facebook page.
	/// </summary>
	void OpenFacebookPage();
}
}
