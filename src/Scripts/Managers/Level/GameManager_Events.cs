/*
 * Takes game events by name and matches them in a switch; the one listed case,
 * UpdateSoundSettings, does nothing, just as any unknown name does.
 */
#region Namespaces

using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

#endregion

namespace MelteVan
{
    public class GameManager_Events : MonoBehaviour
    {
        public void OnGameEvent(string gameEvent)
        {
            switch (gameEvent)
            {
                case "UpdateSoundSettings":
                    break;
            }
        }
    }
}
