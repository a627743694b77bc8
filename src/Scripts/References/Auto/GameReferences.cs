/*
 * On enable, copies the scene's spawn point into a static field, so code can read
 * GameReferences.playerSpawnPoint without an instance.
 */
using UnityEngine;

namespace MelteVan {
    public class GameReferences : BaseReferences<GameReferences> {
        public static Transform playerSpawnPoint;
        public Transform _playerSpawnPoint;

        void OnEnable() {
            playerSpawnPoint = _playerSpawnPoint;
        }

    }
}
