/*
 * Keeps the screen awake while a level runs and restores the earlier sleep timeout when the menu
 * scene loads.
 */
#region Namespaces

using UnityEngine;
using UnityEngine.Assertions;

#endregion

namespace MelteVan
{
    public class GameManager_DeviceSleep : MonoBehaviour
    {
        /// <summary>
        /// Timeout to restore; it holds the system setting until DisableSleepTimeout records
        /// another value.
        /// </summary>
        private int sleepTimeout = SleepTimeout.SystemSetting;

        private void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted += DisableSleepTimeout;
            MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash += RestoreSleepTimeout;
        }

        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance != null)
            {
                MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted -= DisableSleepTimeout;
            }

            if (MasterSingleton<GameManager_Master>.Instance != null)
            {
                MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash -= RestoreSleepTimeout;
            }
        }

        private void DisableSleepTimeout()
        {
            // Skips recording when the timeout is already NeverSleep, so a second level start does
            // not overwrite the saved value with NeverSleep.
            if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
            {
                sleepTimeout = Screen.sleepTimeout;
            }
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Debug.Log(string.Format("DisableSleepTimeout sleepTimeout = {0}", sleepTimeout));
        }

        private void RestoreSleepTimeout(int sceneIndex, float loadDelay)
        {
            // Only a load of the menu scene restores the timeout; other scene loads keep the
            // screen awake.
            if (sceneIndex != (int)SceneIndex.Menu)
                return;

            Screen.sleepTimeout = sleepTimeout;
            Debug.Log(string.Format("RestoreSleepTimeout Screen.sleepTimeout = {0}", Screen.sleepTimeout));
        }
    }
}
