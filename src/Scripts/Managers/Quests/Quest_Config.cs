/*
 * Holds one quest's settings and progress and reacts to Quest_Master events. Setting up a daily
 * quest copies its definition from the quest pool, loads progress saved in PlayerPrefs under a key
 * built from the pool index, and keeps only the helper scripts whose type name matches the quest
 * name. Increment and set events raise currentValue, check completion and save. Completion pays
 * the crystal reward, marks the matching save entries and raises the quest-completed event; reset
 * writes zero and reloads.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Quest_Master))]
    public class Quest_Config : MonoBehaviour
    {
        public QuestNames questName;
        public QuestObjectivesType questObjectivesType;
        public int questObjectivesNumber;
        public int reward;

        public int currentValue { get; private set; }

        public bool questCompleted { get; private set; }

        private Quest_Master questMaster;
        private int questID;
        /// <summary>
        /// Key for saved progress, so pool index 3 gives "qt3". It depends on questID and only
        /// means something after SetUpDailyQuest has run.
        /// </summary>
        private string questPref => $"qt{questID}";

        private void OnEnable()
        {
            // questMaster is assigned in Awake, which Unity runs before OnEnable, so it is set
            // when these subscriptions happen.
            questMaster.EventSetUpDailyQuest += SetUpDailyQuest;
            questMaster.EventIncrementValue += IncrementValue;
            questMaster.EventSetValue += SetValue;
            questMaster.EventReset += ClearPlayerPrefs;

        }

        private void OnDisable()
        {
            questMaster.EventSetUpDailyQuest -= SetUpDailyQuest;
            questMaster.EventIncrementValue -= IncrementValue;
            questMaster.EventSetValue -= SetValue;
            questMaster.EventReset -= ClearPlayerPrefs;
        }

        private void Awake()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            questMaster = GetComponent<Quest_Master>();
        }

        /// <summary>
        /// Destroys unneeded scripts
        /// </summary>
        private void EnableQuestScript()
        {
            // Scripts whose type name contains the quest name, ignoring case, are enabled. Other
            // scripts that are already disabled are destroyed, while enabled ones such as this
            // component stay.
            foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
            {
                if (script.GetType().ToString().ToLower().Contains(questName.ToString().ToLower()))
                {
                    script.enabled = true;
                }
                else if (!(script.enabled))
                {
                    Destroy(script);
                }
            }
        }

        /// <summary>
        /// Sets up quest according with quest index
        /// </summary>
        private void SetUpDailyQuest(int questIndex)
        {
            questID = questIndex;
            var questConfig = Settings.dailyQuests.questPool[questIndex];
            questName = questConfig.questName;
            questObjectivesType = questConfig.questObjectivesType;
            questObjectivesNumber = questConfig.questObjectivesNumber;
            reward = questConfig.reward;
            // Progress is loaded only after the definition is copied, because completion is judged
            // against the new questObjectivesNumber.
            LoadQuestState();
            EnableQuestScript();
        }

        private void IncrementValue(int value)
        {
            // After completion, further increments are neither added nor saved.
            if (questCompleted) return;
            currentValue += value;
            CheckQuestCompletion();
            SaveQuestState();
        }

        private void SetValue(int value)
        {
            // This only ever raises progress: a value at or below the current one, such as 3 when
            // 5 is stored, is ignored.
            if (value <= currentValue) return;
            currentValue = value;
            CheckQuestCompletion();
            SaveQuestState();
        }

        private void SaveQuestState()
        {
            PlayerPrefsHelper.Save(questPref, currentValue);
        }

        private void LoadQuestState()
        {
            currentValue = PlayerPrefsHelper.GetInt(questPref, 0);
            // Completion is inferred from the stored value alone. For example, 10 saved against an
            // objective of 10 loads as completed without paying the reward again.
            questCompleted = currentValue >= questObjectivesNumber;
        }

        private void ClearPlayerPrefs()
        {
            PlayerPrefsHelper.Save(questPref, 0);
            LoadQuestState();
        }

        /// <summary>
        /// Checks the quest completion
        /// </summary>
        private void CheckQuestCompletion()
        {
            if (questCompleted) return;
            // Only Int objectives complete here; other types never trigger completion through this
            // check.
            if (questObjectivesType == QuestObjectivesType.Int &&
                currentValue >= questObjectivesNumber)
            {
                QuestCompleted();
            }
        }

        /// <summary>
        /// Called if the quest is completed
        /// </summary>
        private void QuestCompleted()
        {
            questCompleted = true;
            Debug.Log("QuestCompleted");
            MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseCrystals(reward);
            // Every save entry with this pool index is flagged, including duplicates.
            GameState.saveData.dailyQuests.FindAll(q => q.questIndex == questID).ForEach(q => q.isCompleted = true);
            questMaster.CallEventQuestCompleted();
        }
    }
}
