/*
 * Simple scene controllers that each name one Unity scene, which the Scenes base constructor
 * registers for lookup by name. PreInit and Cinematic keep the screen from sleeping while loaded;
 * the others use the system setting. MainMenu adds menu music after loading and otherwise behaves
 * like the base, while AppInit, FlowTesting and Sounds add nothing beyond their scene name.
 */
namespace FenteRa.Scene
{
    public class PreInit : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "PreInit";
            }
        }

        protected override int PreferedSleepTimeout
        {
            get
            {
                return UnityEngine.SleepTimeout.NeverSleep;
            }
        }
    }

    public class AppInit : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "AppInit";
            }
        }
    }

    public class FlowTesting : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "FlowTestingScene";
            }
        }
    }

    public class MainMenu : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "MainMenu";
            }
        }

        public override Taldavex.Promise.IPromise PreLoad(Scenes currentScene)
        {
            return base.PreLoad(currentScene);
        }

        public override Taldavex.Promise.IPromise PostLoad(Scenes currentScene)
        {
            // PlayMusic returns early when Menu_Music is already the current track, so coming back
            // from another scene that played it does not restart the playlist.
            PlayMusic("Menu_Music");
            return base.PostLoad(currentScene);
        }
    }

    public class Cinematic : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "CinematicScene";
            }
        }

        protected override int PreferedSleepTimeout
        {
            get
            {
                return UnityEngine.SleepTimeout.NeverSleep;
            }
        }
    }

    public class Sounds : Scenes
    {
        public override string UnityScene
        {
            get
            {
                return "Sounds";
            }
        }
    }
}
