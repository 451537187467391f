using UnityEngine;

namespace Framework
{
    /// <summary>
    /// One live T at a time. Awake registers it and OnDestroy clears it; a subclass with its own Awake
    /// is still found, through FindObjectOfType. Instance is null while there is none.
    /// </summary>
    public class goSingletonBehaviour<T> : goBehaviourBase where T : goSingletonBehaviour<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = (T)this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
