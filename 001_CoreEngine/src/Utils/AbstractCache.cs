namespace CoreEngine
{
	/// <summary>
	/// A store of items by id. Get gives default(T) for an unknown id.
	/// </summary>
	public abstract class AbstractCache<T>
	{
		public abstract T Get(string id);

		public abstract void Put(string id, T data);
	}
}
