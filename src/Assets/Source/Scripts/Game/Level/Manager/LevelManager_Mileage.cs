/*
 * Measures how far the player has moved along x during a level and keeps the mileage total.
 * LateUpdate credits forward movement from the start position that is stored when the level
 * starts. The total stops growing once results are shown. On the save-highscore event, the total
 * is written into the save data's per-level list when it beats the stored value, and a score
 * report is sent.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_Mileage : MonoBehaviour
    {
        private InfoPanelRefs infoPanelRefs;
        /// <summary>
        /// Minimum forward step, in whole x units, before miles are credited. The delta must be
        /// greater than this, so at least 2.
        /// </summary>
        private const int updateUIEveryMiles = 1;
        private Transform playerTransform;
        /// <summary>
        /// -1 means no start position yet, so LateUpdate does nothing until level-started has
        /// stored one.
        /// </summary>
        private int lastPosition = -1;
        /// <summary>
        /// Set when results are shown, after which IncreaseMiles ignores further increments.
        /// </summary>
        private bool levelFinished;
        public int miles { get; private set; }

        private int CurrentLevelIndex => GameState.RealLevelIndex;

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted += SaveStartPosition;
            MasterSingleton<LevelManager_Master>.Instance.EventSaveLevelHighscore += SaveHighMiles;
            // Results and saving both read miles, so growth stops once the run is being presented.
            MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults += HandleLevelFinished;
        }
        private void OnDisable()
        {
            if (MasterSingleton<LevelManager_Master>.Instance == null) return;

            MasterSingleton<LevelManager_Master>.Instance.EventLevelStarted -= SaveStartPosition;
            MasterSingleton<LevelManager_Master>.Instance.EventSaveLevelHighscore -= SaveHighMiles;
            MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults -= HandleLevelFinished;
        }

        private void HandleLevelFinished()
        {
            levelFinished = true;
        }

        private void SaveHighMiles()
        {
            Debug.LogWarning($"SaveHighMiles CurrentLevelIndex = {CurrentLevelIndex}");

            // -1 is treated as a level with no saved entry.
            if (CurrentLevelIndex == -1) return;

            // Level indices are 1-based. The list is padded with zeros until slot index-1 exists.
            // For example, index 3 with a one-entry list becomes [x, 0, 0] and slot 2 is read.
            while (GameState.saveData.highMiles.Count < CurrentLevelIndex)
            {
                GameState.saveData.highMiles.Add(0);
            }

            int levelHighMiles = GameState.saveData.highMiles[CurrentLevelIndex - 1];

            Debug.LogWarning($"SaveHighMiles levelHighMiles = {levelHighMiles} miles = {miles}");

            // Only a strict improvement overwrites the stored value and reports the score, tagged
            // with the same level index.
            if (miles > levelHighMiles)
            {
                GameState.saveData.highMiles[CurrentLevelIndex - 1] = miles;
                Singleton<SocialManager_Master>.Instance.CallEventReportScore(miles, CurrentLevelIndex);
            }
        }

        private void SetInitialReferences()
        {
            // Needs the player master to exist when this component is enabled.
            playerTransform = MasterSingleton<Player_Master>.Instance.gameObject.transform;
            infoPanelRefs = SceneReferences.GetReference<InfoPanelRefs>();
        }

        private void SaveStartPosition()
        {
            // The x position is truncated to an int, the same way LateUpdate measures it.
            lastPosition = (int)playerTransform.localPosition.x;
        }

        public void IncreaseMiles(int milesToAdd)
        {
            // Also blocks external callers once the level is finished.
            if (levelFinished) return;

            miles += milesToAdd;

            UpdateUI(miles);
        }

        private void UpdateUI(int newMiles)
        {
            // Invariant culture keeps digits and formatting independent of the device locale. For
            // example, 1234 becomes "1234 m".
            infoPanelRefs.milesText.text = newMiles.ToString(CultureInfo.InvariantCulture) + " m";
        }

        private void LateUpdate()
        {
            if (lastPosition == -1) return;

            int curPos = (int)playerTransform.localPosition.x;

            // Backward movement earns nothing and leaves lastPosition where it was, so ground lost
            // has to be regained before new miles count.
            if (curPos < lastPosition) return;

            int deltaPos = curPos - lastPosition;

            // For example, with lastPosition 10, x 11 gives a delta of 1 and nothing happens. At x
            // 12 the delta is 2, so 2 miles are added and lastPosition becomes 12.
            if (deltaPos > updateUIEveryMiles)
            {
                IncreaseMiles(deltaPos);
                lastPosition = curPos;
            }
        }
    }
}
