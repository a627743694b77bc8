/*
 * Sets Unity's global Time.timeScale to the value each EventSetTimeScale carries, for as long as
 * this component is enabled.
 */
using UnityEngine;

namespace MelteVan {
    public class GameManager_TimeScale : MonoBehaviour {
        public static float storedTimeScale;

        private void OnEnable() {
            MasterSingleton<GameManager_Master>.Instance.EventSetTimeScale += SetTimeScale;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }
            MasterSingleton<GameManager_Master>.Instance.EventSetTimeScale -= SetTimeScale;
        }

        private void SetTimeScale(float timeScale) {
            Time.timeScale = timeScale;
        }
    }
}
