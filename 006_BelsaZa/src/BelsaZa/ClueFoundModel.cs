using System;
using CoreEngine.BundleManager;
using CoreEngine.MessageBus;
using UnityEngine;
#pragma warning disable 618
namespace BelsaZa
{
    public sealed class ClueFoundModel : IDisposable, IClueFoundModel
    {
        public ClueFoundModel()
        {
            // The default constructor sets no SpriteName, so it stays null while ClueName is
            // empty.
            ClueName = string.Empty;
            ClueSprite = Sprite.Create(new Texture2D(10, 1), new Rect(0, 0, 10, 10), new Vector2(0, 0));
        }

        public ClueFoundModel(string clueName, string spriteName)
        {
            ClueName = clueName;
            SpriteName = spriteName;
            // Only ArgumentException is caught and logged. ClueSprite then stays null and the
            // model is still built. Other exceptions reach the caller.
            try
            {
                ClueSprite =
                    AssetLoader
                    .LoadAsset<Texture2D>(spriteName)
                    .CreateSprite();
            }
            catch (ArgumentException aex)
            {
                Debug.LogException(aex);
                // The name is included so the missing asset can be found in the log.
                Debug.LogError(spriteName + " sprite not found");
            }
        }
        
        public string ClueName { get; set; }

        public Sprite ClueSprite { get; set; }
        
        public string SpriteName { get; set; }

        /// <summary>
        ///     Releases all resource used by this <see cref="ClueFoundModel" /> object.
        /// </summary>
        /// <remarks>Call <see cref="Dispose" /> when you are finished using the <see cref="ClueFoundModel" />. The
        ///     <see cref="Dispose" />
        ///     method leaves the <see cref="ClueFoundModel" /> in an unusable state. After calling <see cref="Dispose" />, you
        ///     must
        ///     release all references to the <see cref="ClueFoundModel" /> so the garbage collector can reclaim the memory that
        ///     the
        ///     <see cref="ClueFoundModel" /> was occupying.</remarks>
        public void Dispose()
        {
            // Only the sprite reference is cleared. ClueName and SpriteName keep their values.
            ClueSprite = null;
        }

    }
}
