/*
 * Replays the intro by fading the music out over three seconds, setting
 * GameState.showIntroFromTavern, and loading scene index 2 without a splash.
 */
using UnityEngine;

namespace MelteVan
{
    // Показать вступительную сцену из главного меню
    public class ReplayIntro : MonoBehaviour
    {
        public void ShowIntroScene()
        {
            Singleton<SoundManager>.Instance.StopPlayMusic(3f);
            GameState.showIntroFromTavern = true;
            MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash(2, 0f);
        }    
    }
}
