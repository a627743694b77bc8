using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Base of the services that live across scenes (SoundManager, SocialManager_Master, TimerManager, ...).
    /// Instance finds the service in the loaded scenes or, when there is none, creates it on a new object;
    /// either way the service's object is kept when scenes change. The subclasses declare their own
    /// Awake/OnEnable, so the base needs neither. While the application quits (the frame of
    /// OnApplicationQuit, when every object is torn down), Instance is null and nothing is created.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        #region Fields

        private static T instance;
        private static int quitFrame = -1;

        #endregion

        #region Properties

        public static T Instance
        {
            get
            {
                if (IsApplicationQuitting)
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

        private static bool IsApplicationQuitting
        {
            get
            {
                // a later frame means the application plays again (the host restarted the engine)
                if (quitFrame >= 0 && Time.frameCount != quitFrame)
                {
                    quitFrame = -1;
                }
                return quitFrame >= 0;
            }
        }

        #endregion

        #region MonoBehaviour Functions

        protected virtual void OnApplicationQuit()
        {
            quitFrame = Time.frameCount;
        }

        #endregion
    }
}
