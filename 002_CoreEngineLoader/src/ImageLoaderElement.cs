/*
 * Per-image cache entry: the loaded texture plus its Init, Loading, Ready or Error state.
 */
using UnityEngine;

namespace CoreEngine.Loader
{
    public enum ImageState
    {
        Init,
        Loading,
        Ready,
        Error
    }

    public class ImageLoaderElement
    {
        public Texture2D texture;
        public ImageState status;
    }
}
