using System;
using CoreEngine;

namespace BelsaZa
{
    /// <summary>
    /// Gives models, which are not MonoBehaviours, a per-frame update.
    /// </summary>
    public class MVPMonoBehaviour : PersistentRAIISingleton<MVPMonoBehaviour>
    {
        public event Action OnUpdate;

        public void Update()
        {
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }
    }
}
