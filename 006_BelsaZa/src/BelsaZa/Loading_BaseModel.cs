namespace BelsaZa
{
	/// <summary>
	/// Base model to loading scenes.
	/// </summary>
	public sealed class Loading_BaseModel : IGUIModel, ILoading_BaseModel
	{
		/// <summary>
		/// Gets if tips may be shown while loading.
		/// </summary>
		public bool AllowsTip
		{
			// This model always allows tips.
			get { return true; }
		}

		/// <summary>
		/// Cleanup the instance and free resources.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
