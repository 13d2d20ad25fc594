/*
 * Base of a component that exists once for the whole run: the first instance to wake becomes
 * Instance and is kept across scene loads; a later copy (from a reloaded scene) removes itself.
 * Instance is null (and false) until one has woken, or after it is destroyed.
 */
using UnityEngine;

namespace RRPlugin.RRPattern
{
    public class RRSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }

            Instance = this as T;
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
