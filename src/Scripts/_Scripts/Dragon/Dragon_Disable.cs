/*
 * When Dragon_Master raises DisableDragon, turns off the Dragon_Sounds and Dragon_Grow components
 * found on that master's object and leaves every other behaviour enabled.
 */
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Removes any other dragon components from dragon when the game is over
    /// </summary>
    [DisallowMultipleComponent]
    public class Dragon_Disable : MonoBehaviour
    {
        void OnEnable()
        {
            MasterSingleton<Dragon_Master>.Instance.DisableDragon += DisableDragon;
        }

        void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.DisableDragon -= DisableDragon;
        }

        void DisableDragon()
        {
            var scripts = MasterSingleton<Dragon_Master>.Instance.GetComponents<MonoBehaviour>();

            foreach(var s in scripts)
            {
                // The check compares exact types, so subclasses of these two components stay
                // enabled.
                if (s.GetType() == typeof(Dragon_Sounds) || s.GetType() == typeof(Dragon_Grow))
                    s.enabled = false;
            }
        }
    }
}
