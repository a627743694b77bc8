/*
 * Keeps the running score for a level and stores it as that level's highscore. The level master's
 * increase-score event adds to the total, and each increase completes any punch tween still
 * playing on the score display. On the save-highscore event, the score is written into the save
 * data's 1-based per-level list when it beats the stored value.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_Score : MonoBehaviour
    {
        /// <summary>
        /// Tween whose state ShowPunchEffect checks before each UI update.
        /// </summary>
        private Tweener lastTweener;
        private readonly Vector3 punchScale = new Vector3(0.2f, 0.2f, 0.2f);

        private InfoPanelRefs infoPanel;
        private Transform playerTransform;

        /// <summary>
        /// Hidden from the inspector but public, so other code can read or write the total
        /// directly.
        /// </summary>
        [HideInInspector]
        public int score;

        /// <summary>
        /// Same level index source as the mileage component, so scores and miles share slots.
        /// </summary>
        private int CurrentLevelIndex => GameState.RealLevelIndex;

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<LevelManager_Master>.Instance.EventIncreaseScore += IncreaseScore;
            MasterSingleton<LevelManager_Master>.Instance.EventSaveLevelHighscore += SaveHighscore;
        }
        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventIncreaseScore -= IncreaseScore;
            MasterSingleton<LevelManager_Master>.Instance.EventSaveLevelHighscore -= SaveHighscore;
        }

        private void SetInitialReferences()
        {
            playerTransform = MasterSingleton<Player_Master>.Instance.gameObject.transform;
            infoPanel = SceneReferences.GetReference<InfoPanelRefs>();
        }


        public void IncreaseScore(int scoreToAdd)
        {
            int oldScore = score;
            // Negative amounts are added as given, so the score can go down.
            score += scoreToAdd;
            UpdateUI(oldScore, score);
        }

        private void SaveHighscore()
        {
            // -1 is treated as a level with no saved entry.
            if (CurrentLevelIndex == -1) return;

            // The list is padded with zeros up to the 1-based index, the same way as for miles.
            // For example, index 2 with an empty list becomes [0, 0] and slot 1 is read.
            while (GameState.saveData.highScores.Count < CurrentLevelIndex)
            {
                GameState.saveData.highScores.Add(0);
            }
            int levelHighscore = GameState.saveData.highScores[CurrentLevelIndex - 1];
            
            // A strict improvement overwrites the stored value. Unlike miles, no score report is
            // sent.
            if (score > levelHighscore)
            {
                GameState.saveData.highScores[CurrentLevelIndex - 1] = score;
            }
        }

        private void ShowPunchEffect()
        {
            // A running punch is jumped to its end, so the next effect starts from the rest scale
            // and does not stack on a half-finished one.
            if (lastTweener != null && lastTweener.active && lastTweener.IsPlaying())
            {
                lastTweener.Complete();
            }
        }

        private void UpdateUI(int oldScore, int newScore)
        {
            ShowPunchEffect();
        }
    }
}
