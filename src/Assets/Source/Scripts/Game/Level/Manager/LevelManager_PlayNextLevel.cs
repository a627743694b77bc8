/*
 * Advances from a finished level when the level master raises play-next-level. The next scene's
 * name is built from the current episode and level, and its build index is looked up. A missing
 * scene sends the player to the menu, and in episode 0 it first grants 5 courage. Otherwise the
 * next level loads only if there is courage left and the next level is open. In every other case
 * the player goes back to the menu without a splash.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    public class LevelManager_PlayNextLevel : MonoBehaviour
    {
        /// <summary>
        /// Taken from this GameObject in Start, so GameManager_Courage must sit beside this
        /// component.
        /// </summary>
        private GameManager_Courage gameManagerCourage;

        private void OnEnable()
        {
            MasterSingleton<LevelManager_Master>.Instance.EventPlayNextLevel += PlayNextLevel;
        }
        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventPlayNextLevel -= PlayNextLevel;
        }

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            gameManagerCourage = GetComponent<GameManager_Courage>();
        }

        private void PlayNextLevel()
        {
            int nextSceneIndex = GetNextLevelSceneIndex();

            // -1 means no scene with the built name was found.
            if (nextSceneIndex == -1)
            {
                if (GameState.currentEpisodeIndex > 0)
                {
                    Log.Warning("Scene with index {0} not found.", nextSceneIndex);
                }
                else
                {
                    // In episode 0, running out of levels grants 5 courage before returning to the
                    // menu.
                    MasterSingleton<GameManager_Master>.Instance.CallEventIncreaseCourage(5);
                }           

                MasterSingleton<GameManager_Master>.Instance.CallEventLoadScene((int)SceneIndex.Menu);
                return;
            }

            if (gameManagerCourage.courageCount > 0 && IsNextLevelOpened())
            {
                // The level index is advanced before loading, so the next scene starts with the
                // new index.
                GameState.SetCurrentLevel(GameState.currentLevelIndex + 1);
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadScene(nextSceneIndex);
            }
            else
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash((int)SceneIndex.Menu);
            }
        }

        private int GetNextLevelSceneIndex()
        {
            string levelName = $"Episode{GameState.currentEpisodeIndex}";

            // Tutorial scenes are named per level. For example, level 2 of episode 0 gives "TL3",
            // while episode 2 always gives "Episode2" whatever the level.
            if (GameState.currentEpisodeIndex == 0)
                levelName = $"TL{GameState.currentLevelIndex + 1}";

            return StaticFunctions.GetSceneIndexByName(levelName);
        }

        private bool IsNextLevelOpened()
        {
            // Every level in episode 0 counts as open.
            if (GameState.currentEpisodeIndex < 1) return true;

            // In later episodes, the next level is open only if the current one has a stored
            // highscore above zero.
            return GameState.GetLevelHighscore(GameState.currentEpisodeIndex, GameState.currentLevelIndex) > 0;
        }

    }
}
