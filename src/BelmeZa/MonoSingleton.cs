/*
 * Resolves one component per closed type T through a static slot: Instance fills it lazily, Awake
 * claims it for the first component to wake, and OnDestroy clears it. A per-component flag in
 * InitOnce makes Init run once, whichever path reaches it first.
 */
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// One live component of type T. Instance looks for an existing one first (a subclass of T
    /// counts), and otherwise creates one on a new GameObject that survives level changes, unless
    /// T is abstract.
    /// </summary>
    public abstract class MonoSingleton<T> : UnityBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        private bool m_IsInitialized;

        public static T Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = (T)FindObjectOfType(typeof(T));
                    if (s_Instance == null && !typeof(T).IsAbstract)
                    {
                        GameObject xOwner = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(xOwner);
                        // AddComponent runs Awake at once while the slot is still null, so Awake
                        // claims it and calls Init; the InitOnce below then finds the flag already
                        // set.
                        s_Instance = xOwner.AddComponent<T>();
                    }
                    // When T is not a MonoSingleton<T>, this cast yields null and no Init runs.
                    MonoSingleton<T> xSingleton = s_Instance as MonoSingleton<T>;
                    if (xSingleton != null)
                    {
                        xSingleton.InitOnce();
                    }
                }
                return s_Instance;
            }
        }

        public static bool IsInstantiated
        {
            get { return s_Instance != null; }
        }

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this as T;
            }
            // A later component of the same type fails this test and is neither initialized nor
            // destroyed.
            if (s_Instance == this)
            {
                InitOnce();
            }
        }

        private void InitOnce()
        {
            if (!m_IsInitialized)
            {
                m_IsInitialized = true;
                Init();
            }
        }

        protected virtual void Init()
        {
        }

        protected new void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
            base.OnDestroy();
        }
    }
}
