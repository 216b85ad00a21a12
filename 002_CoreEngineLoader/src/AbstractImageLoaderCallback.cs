/*
 * Hooks for one image load: optional OnPrepare, then OnSuccess with the texture or OnFailure.
 */
using UnityEngine;

namespace CoreEngine.Loader
{
    public abstract class AbstractImageLoaderCallback
    {
        public virtual void OnPrepare(string url) { }
        public abstract void OnSuccess(string url, Texture2D texture);
        public abstract void OnFailure(string url, string error);
    }
}
