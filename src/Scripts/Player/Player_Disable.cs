/*
 * On the master's disable event, turns off the Player_Controller, Player_TakeDamage, Player_Sounds
 * and Controller2D components found on the master's game object, and leaves every other component
 * there enabled.
 */
using UnityEngine;

namespace MelteVan
{

    [DisallowMultipleComponent]
    public class Player_Disable : MonoBehaviour
    {
        #region Events

        private void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventDisablePlayer += DisablePlayer;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventDisablePlayer -= DisablePlayer;
        }

        #endregion Events

        private void DisablePlayer()
        {
            // The components come from the master's object, not from the object this component
            // sits on.
            MonoBehaviour[] scripts = MasterSingleton<Player_Master>.Instance.GetComponents<MonoBehaviour>();
            foreach (var script in scripts)
            {
                // This is an exact type comparison, so a subclass of any of these four types does
                // not match and stays enabled.
                if(script.GetType() == typeof(Player_Controller) ||
                    script.GetType() == typeof(Player_TakeDamage) ||
                    script.GetType() == typeof(Player_Sounds) ||
                    script.GetType() == typeof(Controller2D))
                {
                    script.enabled = false;
                }
            }
        }

    }
}
