/*
 * Base for loading screens. It puts them on the Loading sorting layer, keeps them alive across
 * scene loads and binds their canvas to the camera tagged FxCamera. Subclasses may override
 * WaitForPlayerAction, which reports false here.
 */
using Taldavex;
using UnityEngine;
using ResourcesManager;

namespace BelsaZa
{
    /// <summary>
    /// Base loading class, contains references/code that all type of loading screen requires.
    /// </summary>
    public abstract class BaseLoadingView : GUIBaseView
    {
        public override string SortingLayerName
        {
            get
            {
                return "Loading";
            }
        }

        public virtual bool WaitForPlayerAction
        {
            get
            {
                return false;
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Refresh camera (loading screen has its own).
            DontDestroyOnLoad(gameObject);
            var canvas = GetComponent<Canvas>();
            // The camera is found by tag, not by name. If no object carries the tag, the canvas
            // keeps its previous camera and no refresh runs.
            GameObject cameraGameObject = GameObject.FindGameObjectWithTag("FxCamera");
            if(cameraGameObject == null)
            {
                UnityEngine.Debug.LogWarning("A camera named GUI_FX_Camera must be present in scene " + Application.loadedLevelName);
                return;
            }
            canvas.worldCamera = cameraGameObject.GetComponent<Camera>();            
            CanvasRefresh.ForceRefresh(canvas);
        }

        /// <summary>
        /// Runs the view's OnDestroy logic on demand instead of waiting for Unity to call it.
        /// </summary>
        public void Destroy()
        {
            OnDestroy();
        }
    }
}
