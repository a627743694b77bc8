/*
 * Central event hub for a level. Other components subscribe in their OnEnable, unsubscribe in
 * OnDisable, and raise events through the CallEvent methods here. Most CallEvent methods invoke
 * their event only if it has subscribers, so raising an event nobody listens to does nothing.
 * CallEventLevelComplete and CallEventLevelFailed also set the game manager's game-over and
 * playing flags, and the failed one sets levelFailed. Both return before touching any flag when
 * their event has no subscribers. Miles is read through the LevelManager_Mileage component on the
 * same GameObject.
 */
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_Master : MasterSingleton<LevelManager_Master>
    {
        // Linked components
        private LevelManager_Score levelManagerScore;
        /// <summary>
        /// Taken with GetComponent in OnEnable. Miles throws if no LevelManager_Mileage sits on
        /// this GameObject.
        /// </summary>
        private LevelManager_Mileage levelManagerMileage;

        /// <summary>
        /// Set only by CallEventLevelFailed and never cleared here. It stays true for the rest of
        /// this instance's life.
        /// </summary>
        [HideInInspector]
        public bool levelFailed;

        /// <summary>
        /// Gives results and sharing code the mileage total without a direct reference to the
        /// mileage component.
        /// </summary>
        public int Miles => levelManagerMileage.miles;

        // Events
        public event System.Action<int> EventIncreaseScore;
        public event System.Action EventSaveLevelHighscore;
        public event System.Action<Vector3> EventInitCharacterPositions;
        public event System.Action EventLevelPrepare;
        public event System.Action EventLevelBeforeStart;
        public event System.Action EventLevelStarted;
        public event System.Action EventRestartLevel;
        public event System.Action EventLevelComplete;
        public event System.Action EventShowLevelResults;
        public event System.Action EventShowLevelNote;
        public event System.Action EventLevelFailed;
        public event System.Action EventPlayNextLevel;
        public event System.Action EventStartLevelCharges;
        public event System.Action<Item> EventItemPickedUp;
        public event System.Action<int> EventGoldPickedUp;
        public event System.Action EventChestOpened;
        public event System.Action EventObeliskUsed;
        public event System.Action<Transform> EventInteractableSpawned;
        //*****************************************
        // Public functions
        //*****************************************

        // ----------------------------------------
        // MonoBehaviour functions
        // ----------------------------------------

        protected override void OnEnable()
        {
            // The base OnEnable runs first.
            base.OnEnable();
            SetInitialReferences();
        }

        // ----------------------------------------
        // Initial setups
        // ----------------------------------------

        void SetInitialReferences()
        {
            // Fetched from the same GameObject, so the score and mileage components must sit
            // beside this one.
            levelManagerScore = GetComponent<LevelManager_Score>();
            levelManagerMileage = GetComponent<LevelManager_Mileage>();
        }

        // ----------------------------------------
        // Call Events
        // ----------------------------------------

        public void CallEventIncreaseScore(int score)
        {
            // The null-conditional invoke makes raising an event with no listeners a no-op.
            EventIncreaseScore?.Invoke(score);
        }
        public void CallEventSaveLevelHighscore()
        {
            EventSaveLevelHighscore?.Invoke();
        }
        public void CallEventInitCharacterPositions(Vector3 initPosition)
        {
            EventInitCharacterPositions?.Invoke(initPosition);
        }
        public void CallEventLevelPrepare()
        {
            EventLevelPrepare?.Invoke();
        }
        public void CallEventLevelBeforeStart()
        {
            EventLevelBeforeStart?.Invoke();
        }
        public void CallEventLevelStarted()
        {
            EventLevelStarted?.Invoke();
        }
        public void CallEventLevelComplete()
        {
            // With no listeners, the game-over and playing flags are left untouched as well.
            if (EventLevelComplete == null) return;

            // The flags are set before listeners run, so handlers already see the game as over and
            // not playing.
            MasterSingleton<GameManager_Master>.Instance.gameOver = true;
            MasterSingleton<GameManager_Master>.Instance.gamePlaying = false;

            EventLevelComplete.Invoke();
        }
        public void CallEventShowLevelResults()
        {
            EventShowLevelResults?.Invoke();
        }
        public void CallEventShowLevelNote()
        {
            EventShowLevelNote?.Invoke();
        }
        public void CallEventLevelFailed()
        {
            // Same rule as level complete. Without listeners, neither the flags nor levelFailed
            // change.
            if (EventLevelFailed == null) return;

            MasterSingleton<GameManager_Master>.Instance.gameOver = true;
            MasterSingleton<GameManager_Master>.Instance.gamePlaying = false;
            // Set before invoking, so LevelFail and the handlers it triggers can read levelFailed
            // as true.
            levelFailed = true;
            EventLevelFailed.Invoke();
        }
        public void CallEventRestartLevel()
        {
            EventRestartLevel?.Invoke();
        }
        public void CallEventStartLevelCharges()
        {
            EventStartLevelCharges?.Invoke();
        }
        public void CallEventPlayNextLevel()
        {
            EventPlayNextLevel?.Invoke();
        }
        public void CallEventItemPickedUp(Item item)
        {
            EventItemPickedUp?.Invoke(item);
        }
        public void CallEventGoldPickedUp(int amount)
        {
            EventGoldPickedUp?.Invoke(amount);
        }
        public void CallEventChestOpened()
        {
            EventChestOpened?.Invoke();
        }
        public void CallEventObeliskUsed()
        {
            EventObeliskUsed?.Invoke();
        }
        public void CallEventInteractableSpawned(Transform spawnPoint)
        {
            EventInteractableSpawned?.Invoke(spawnPoint);
        }
    }
}
