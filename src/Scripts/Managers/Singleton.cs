using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Base of the services that live across scenes (SoundManager, SocialManager_Master, TimerManager, ...).
    /// Instance finds the service in the loaded scenes or, when there is none, creates it on a new object;
    /// either way the service's object is kept when scenes change. The subclasses declare their own
    /// Awake/OnEnable, so the base needs neither. Once the application quits (OnApplicationQuit, when
    /// every object is torn down), Instance is null and nothing is created.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        #region Fields

        private static T instance;
        private static bool applicationIsQuitting;

        #endregion

        #region Properties

        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    return null;
                }

                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);

                    if (instance == null)
                    {
                        instance = new GameObject("(singleton) " + typeof(T).Name).AddComponent<T>();
                    }

                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        #endregion

        #region MonoBehaviour Functions

        protected virtual void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }

        #endregion
    }
}
