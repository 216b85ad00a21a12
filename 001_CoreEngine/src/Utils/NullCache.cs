namespace CoreEngine
{
	/// <summary>
	/// A cache that keeps nothing: Get gives default(T) for every id and Put drops the item.
	/// </summary>
	public class NullCache<T> : AbstractCache<T>
	{
		public override T Get(string id)
		{
			return default(T);
		}

		public override void Put(string id, T data)
		{
		}
	}
}
