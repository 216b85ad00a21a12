/*
 * Scene placeholders with no Unity scene: None reports a null scene name and its LoadLevel
 * resolves at once without loading anything; AnyScene inherits exactly that.
 */
namespace FenteRa.Scene
{
    using Taldavex.Promise;

    public class None : Scenes
    {
        public override string UnityScene
        {
            get { return null; }
        }

        public override IPromise LoadLevel()
        {
            return Taldavex.Promise.Deferred<object>.Success(null);
        }
    }

    public class AnyScene : None
    {
		//Nothing to add specific to any
    }
}
