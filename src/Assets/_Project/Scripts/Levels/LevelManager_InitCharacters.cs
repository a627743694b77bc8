/*
 * While enabled, listens for the level manager's init-character event and moves the player one
 * unit right and one unit up from the given position.
 */
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_InitCharacters : MonoBehaviour
    {
        void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventInitCharacterPositions += InitCharacterPositions;
        }

        void OnDisable()
        {
            // Without this check, a null instance would throw when unsubscribing.
            if (MasterSingleton<LevelManager_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<LevelManager_Master>.Instance.EventInitCharacterPositions -= InitCharacterPositions;
        }

        void InitCharacterPositions(Vector3 initPosition)
        {
            MasterSingleton<Player_Master>.Instance.transform.position = new Vector3(initPosition.x + 1, initPosition.y + 1, initPosition.z);
        }
    }
}
