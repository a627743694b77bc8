/*
 * Keeps dynamicSpeed current. Whenever player attributes are updated, Player_Master recomputes it
 * from the difficulty's initial player speed, the RunSpeed item feature and any Speed or Slow
 * buffs, writing it back through an out parameter.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Speed : MonoBehaviour
    {
        // PUBLIC VARIABLES AND PROPERTIES
        [HideInInspector]
        public float dynamicSpeed;

        private void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes += UpdateCurrentSpeed;
        }

        private void OnDisable()
        {
            // There is nothing to unsubscribe from once the player singleton is gone.
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventUpdatePlayerAttributes -= UpdateCurrentSpeed;
        }

        private void UpdateCurrentSpeed()
        {
            float initialSpeed = Settings.difficultySettings.Characters.initialPlayerSpeed;
            MasterSingleton<Player_Master>.Instance.CallEventCalculatePlayerAttributes(
                out dynamicSpeed,
                initialSpeed,
                ItemFeatureTypes.RunSpeed,
                new BuffTypes[] { BuffTypes.Speed, BuffTypes.Slow }
            );
        }
    }
}
