using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Base of the scene managers (GameManager_Master, Player_Master, LevelManager_Master, ...):
    /// one manager of a type per scene. Instance is the scene's manager, or null when the scene holds none.
    /// It is valid from any other component's Awake/OnEnable whatever the order, and while the manager's
    /// object is still inactive: until the manager has awoken, it is looked up in the scene.
    /// </summary>
    public abstract class MasterSingleton<T> : MonoBehaviour where T : MasterSingleton<T>
    {
        #region Fields

        private static T instance;

        #endregion

        #region Properties

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }
                return instance;
            }
        }

        #endregion

        #region MonoBehaviour Functions

        protected virtual void Awake()
        {
            // The manager of the scene that has just been loaded wins over one that is still being unloaded.
            instance = (T)this;
        }

        protected virtual void OnEnable()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #endregion
    }
}
