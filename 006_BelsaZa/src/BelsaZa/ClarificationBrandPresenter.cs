namespace BelsaZa
{
	using UnityEngine;

	/// <summary>
	/// This presenter only exposes typed access to its view and model.
	/// </summary>
	public class ClarificationBrandPresenter : GUIPresenter
	{
		/// <summary>
		/// Semantic interface back into the clarification brand's view
		/// </summary>
		private IClarificationBrandView View
		{
			// This returns null if the connected view does not implement IClarificationBrandView.
			get { return mView as IClarificationBrandView; }
		}
		/// <summary>
		/// Semantic interface back into the clarification brand's model
		/// </summary>
		private IClarificationBrandModel Model
		{
			get { return mModel as IClarificationBrandModel; }
		}
	}
}
