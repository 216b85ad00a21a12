/*
 * Scene with no Unity scene: LoadLevel resolves immediately, and the null name keeps it out of
 * name lookup.
 */
namespace FenteRa.Scene
{
    using Taldavex.Promise;

    public class Wall : Scenes
    {
        public override string UnityScene
        {
            get { return null; }
        }

        public override IPromise LoadLevel()
        {
            return Deferred<object>.Success(null);
        }
    }
}
