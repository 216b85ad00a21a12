/*
 * Loads images from URLs in coroutines, and requests share one cached element per file name. A
 * ready element is returned at once and one being loaded is polled until it finishes. Otherwise
 * the element is marked Loading, downloaded and stored with its outcome. Static helpers convert
 * elements to and from image bytes.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace CoreEngine.Loader
{
    public class ImageLoader
    {
        private AbstractCache<ImageLoaderElement> mCache;

        public ImageLoader(AbstractCache<ImageLoaderElement> cache)
        {
            mCache = cache;
        }

        /// <summary>
        /// 异步加载图片
        /// </summary>
        public void LoadAsync(string url, AbstractImageLoaderCallback callback)
        {
            CoroutineHelper.StartCoroutine(Load(url, callback));
        }

        private IEnumerator Load(string url, AbstractImageLoaderCallback callback)
        {
            callback.OnPrepare(url);

            var uri = new Uri(url);
            // Only the last path segment is the key, so URLs differing in host, directory or query
            // share one entry.
            var id = Path.GetFileName(uri.AbsolutePath);  // id即文件名
            var image = mCache.Get(id);
            if (image == null)
            {
                image = new ImageLoaderElement();
            }

            // 如果图片为加载成功
            if (image.status == ImageState.Ready)
            {
                callback.OnSuccess(url, image.texture);
            }
            // 如果图片未在加载中
            else if (image.status != ImageState.Loading)
            {
                // Init and Error both lead here, so a failed image is downloaded again on the next
                // request.
                image.status = ImageState.Loading;
                // Stored before the download so later requests that get this entry see Loading and
                // wait instead of downloading again.
                mCache.Put(id, image);

                var www = new WWW(url);
                yield return www;

                var texture = www != null ? www.texture : null;
                // Success needs a texture, no error and a size other than 8x8; an 8x8 result
                // counts as a failure.
                if (texture != null && (texture.height != 8 || texture.width != 8) && string.IsNullOrEmpty(www.error))
                {
                    image.texture = texture;
                    image.status = ImageState.Ready;
                    callback.OnSuccess(url, image.texture);
                }
                else
                {
                    if (texture != null)
                    {
                        UnityEngine.Object.Destroy(texture);
                    }
                    image.status = ImageState.Error;
                    callback.OnFailure(url, www != null ? www.error : "Unknown error");
                }

                mCache.Put(id, image);
            }
            // 如果图片加载中
            else
            {
                while (image.status == ImageState.Loading)
                {
                    // Waiters poll every 0.1 seconds until the downloading coroutine writes Ready
                    // or Error into the shared element.
                    yield return new WaitForSeconds(0.1f);
                }

                if (image.status == ImageState.Ready)
                {
                    callback.OnSuccess(url, image.texture);
                }
                else
                {
                    // Waiters get an empty error string, not the download's message.
                    callback.OnFailure(url, string.Empty);
                }
            }
        }

        public static ImageLoaderElement DecodeElement(byte[] bytes)
        {
            var texture = new Texture2D(1, 1);
            texture.LoadImage(bytes);
            // Uploads without mipmaps and marks the texture no longer readable from script.
            texture.Apply(false, true);
            return new ImageLoaderElement { status = ImageState.Ready, texture = texture };
        }

        public static byte[] EncodeElement(ImageLoaderElement element)
        {
            return (element == null || element.texture == null) ? null : element.texture.EncodeToPNG();
        }
    }
}
