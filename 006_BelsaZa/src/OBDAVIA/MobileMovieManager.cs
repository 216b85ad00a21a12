/*
 * Keeps a static reference to the active instance and, while enabled, sends a native rendering
 * plugin event at the end of every frame.
 */
using UnityEngine;
using System.Collections;

namespace OBDAVIA
{
    public class MobileMovieManager : MonoBehaviour
    {
        public static MobileMovieManager Instance;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        void OnEnable()
        {
            // Started by name so that OnDisable can stop it by the same name.
            StartCoroutine("DecodeCoroutine");
        }

        void OnDisable()
        {
            StopCoroutine("DecodeCoroutine");
        }

        private IEnumerator DecodeCoroutine()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                GL.IssuePluginEvent(7);
            }
        }
    }
}
