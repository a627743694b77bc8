/*
 * Stops every effect sound owned by SoundManager when a scene finishes loading and whenever the
 * game manager toggles pause, in either direction. Music keeps playing because StopPlayAllSfx only
 * touches effect sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//when scene loaded stops sounds playing on prev level
//when game paused/runned stops sounds playing

namespace MelteVan
{
    public class SoundManager_LevelSounds : MonoBehaviour
    {
        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            // Subscribes without a null check, so GameManager_Master must exist when this
            // component is enabled.
            MasterSingleton<GameManager_Master>.Instance.EventTogglePause += StopAllSounds;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            if (MasterSingleton<GameManager_Master>.Instance != null)
                MasterSingleton<GameManager_Master>.Instance.EventTogglePause -= StopAllSounds;
        }

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            Singleton<SoundManager>.Instance.StopPlayAllSfx();
        }

        private void StopAllSounds()
        {
            Singleton<SoundManager>.Instance.StopPlayAllSfx();
        }
    }
}
