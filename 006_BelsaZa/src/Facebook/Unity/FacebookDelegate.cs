namespace Facebook.Unity
{
    /// <summary>
    /// Delegate for dealing with Facebook results.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
