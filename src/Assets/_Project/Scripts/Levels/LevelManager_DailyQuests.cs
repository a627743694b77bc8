/*
 * Keeps five daily quests in the save data and spawns a quest object for each. On Start the list
 * is rolled again when the saved count is not five or more than a day has passed since the stored
 * timestamp; the new list and time are saved at once, then spawned, and newly rolled quests are
 * also reset. Quests are picked at random from the settings pool without repeats, and spawned
 * objects are kept by quest index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class LevelManager_DailyQuests : MonoBehaviour
    {
        private const int dailyQuestsCount = 5;
        [SerializeField] protected Quest_Master questPrefab;
        [SerializeField] protected Transform questParentTransform;
        Dictionary<int, Quest_Master> dailyQuests;

        void Start()
        {
            if (NeedRenewQuests())
            {
                RenewDailyQuests();
                SpawnQuests(isNew: true);
            }
            else
            {
                SpawnQuests(isNew: false);
            }
        }

        void RenewDailyQuests()
        {
            DeleteOldQuests();

            GameState.saveData.dailyQuests.Clear();

            for (int i = 0; i < dailyQuestsCount; i++)
            {
                // GetRandomQuest reads this list as it grows, so each new index differs from those
                // already added; the pool needs at least five entries, otherwise the pick indexes
                // an empty list and throws.
                GameState.saveData.dailyQuests.Add(new DailyQuestState(GetRandomQuest()));
            }

            GameState.saveData.dailyQuestsDateInTicks = System.DateTime.Now.Ticks;
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();
        }

        void DeleteOldQuests()
        {
            if (dailyQuests == null)
            {
                return;
            }

            foreach (Quest_Master questMaster in dailyQuests.Values)
            {
                Destroy(questMaster.gameObject);
            }

            dailyQuests.Clear();
        }

        bool NeedRenewQuests()
        {
            if (GameState.saveData.dailyQuests.Count != dailyQuestsCount)
            {
                return true;
            }

            System.DateTime lastUpdateTime = new System.DateTime(GameState.saveData.dailyQuestsDateInTicks);
            // Example: if the timestamp is 9:00 one morning, renewal is due only after 9:00 the
            // next morning.
            return lastUpdateTime.AddDays(1) < System.DateTime.Now;
        }

        void SpawnQuests(bool isNew)
        {
            dailyQuests = new Dictionary<int, Quest_Master>();

            foreach (DailyQuestState questState in GameState.saveData.dailyQuests)
            {
                Quest_Master questMaster = SpawnQuest();

                questMaster.CallEventSetUpDailyQuest(questState.questIndex);

                if (isNew)
                {
                    questMaster.CallEventReset();
                }

                // Dictionary.Add throws on a duplicate key, so saved quest indexes must be unique.
                dailyQuests.Add(questState.questIndex, questMaster);
            }
        }

        Quest_Master SpawnQuest()
        {
            // Uses this object's own transform when no parent is assigned; scale is forced to one
            // after parenting.
            Quest_Master newQuest = Instantiate(questPrefab, questParentTransform == null ? transform : questParentTransform);

            newQuest.gameObject.transform.localScale = Vector3.one;

            return newQuest;
        }

        int GetRandomQuest()
        {
            List<int> availableQuests = new List<int>();

            for (int i = 0; i < Settings.dailyQuests.questPool.Length; i++)
            {
                if (GameState.saveData.dailyQuests.Count(q => q.questIndex == i) == 0)
                {
                    availableQuests.Add(i);
                }
            }

            return availableQuests[Random.Range(0, availableQuests.Count)];
        }
    }
}
