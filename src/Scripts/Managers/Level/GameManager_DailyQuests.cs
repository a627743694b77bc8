/*
 * Keeps five daily quests drawn at random from Settings.dailyQuests.questPool and stored in
 * GameState.saveData. It replaces them when the saved list has the wrong size or was made more
 * than a day ago, and both Start and ShowDailyQuests run that check. A renewal destroys the
 * spawned quest objects, draws new indices, stamps the time, requests a save and respawns the
 * quests with a reset. Each saved entry gets one instantiated Quest_Master, keyed by its quest
 * index.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using DoozyUI;

using UnityEngine;
using Random = UnityEngine.Random;

using DG.Tweening;
using System.Linq;
using UnityEngine.Assertions;
#endregion

#pragma warning disable 0067

namespace MelteVan
{
    public class GameManager_DailyQuests : MonoBehaviour
    {
        private const int dailyQuestsCount = 5;

        [SerializeField] protected Quest_Master questPrefab;
        [SerializeField] protected Transform questParentTransform;

        /// <summary>
        /// Spawned quest objects keyed by quest index; the field stays null until the first
        /// SpawnQuests call.
        /// </summary>
        private Dictionary<int, Quest_Master> dailyQuests;
        private QuestsWindowRefs questsWindow;

        #region MonoBehaviour methods

        private void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowDailyQuests += ShowDailyQuests;
        }

        private void OnDisable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowDailyQuests -= ShowDailyQuests;
        }

        private void Start()
        {
            SetInitialReferences();

            if (NeedRenewQuests())
            {
                RenewDailyQuests();
                SpawnQuests(true);
            }
            else
            {
                SpawnQuests(false);
            }
        }

        private void SetInitialReferences()
        {
            questsWindow = SceneReferences.GetReference<QuestsWindowRefs>();
        }

        #endregion

        #region Methods

        private void ShowDailyQuests()
        {
            if (NeedRenewQuests())
            {
                RenewDailyQuests();
                SpawnQuests(true);
            }

            UpdateDailyQuestsUI();
            UIManager.ShowUiElement(questsWindow.questsWindow.elementName, questsWindow.questsWindow.elementCategory, true, false);
        }

        private void UpdateDailyQuestsUI()
        {
            foreach (Quest_Master quest in dailyQuests.Values)
            {
                quest.CallEventUpdateQuestUI();
            }
        }

        private void RenewDailyQuests()
        {
            DeleteOldQuests();

            // Cleared first so that GetRandomQuest, which skips indices already in this list,
            // draws five distinct quests.
            GameState.saveData.dailyQuests.Clear();
            for (int i = 0; i < dailyQuestsCount; i++)
            {
                GameState.saveData.dailyQuests.Add(new DailyQuestState(GetRandomQuest()));
            }

            // Local time of the renewal, which NeedRenewQuests compares with DateTime.Now.
            GameState.saveData.dailyQuestsDateInTicks = DateTime.Now.Ticks;

            Singleton<SocialManager_Master>.Instance.CallEventSaveData();
        }

        private void DeleteOldQuests()
        {
            if(dailyQuests == null)
                return;

            foreach (Quest_Master quest in dailyQuests.Values)
            {
                Destroy(quest.gameObject);
            }

            dailyQuests.Clear();
        }

        private bool NeedRenewQuests()
        {
            if (GameState.saveData.dailyQuests.Count != dailyQuestsCount)
                return true;

            DateTime dailyQuestsDate = new DateTime(GameState.saveData.dailyQuestsDateInTicks);
            // This is a rolling 24-hour window, not a calendar day: quests made at 20:00 renew
            // only after 20:00 the next day.
            return dailyQuestsDate.AddDays(1) < DateTime.Now;
        }

        private void SpawnQuests(bool isNew)
        {
            dailyQuests = new Dictionary<int, Quest_Master>();

            foreach (DailyQuestState dailyQuest in GameState.saveData.dailyQuests)
            {
                Quest_Master quest = SpawnQuest();
                // Every quest is set up from its saved index, but only a newly drawn set also gets
                // the reset call.
                quest.CallEventSetUpDailyQuest(dailyQuest.questIndex);

                if (isNew)
                    quest.CallEventReset();

                // Dictionary.Add throws on a repeated key; a renewal draws distinct indices, so
                // keys do not repeat.
                dailyQuests.Add(dailyQuest.questIndex, quest);
            }
        }

        private Quest_Master SpawnQuest()
        {
            // Falls back to this object's transform when no parent is set, and forces unit local
            // scale under the new parent.
            Quest_Master quest = Instantiate(questPrefab, questParentTransform == null ? transform : questParentTransform);
            quest.gameObject.transform.localScale = Vector3.one;
            return quest;
        }

        /// <summary>
        /// Picks uniformly among pool indices not yet in the saved list, since integer Random.Range
        /// excludes the upper bound. The pool must hold more entries than the quests already drawn,
        /// or the candidate list would be empty when indexed.
        /// </summary>
        private int GetRandomQuest()
        {
            List<int> validQuests = new List<int>();

            for (int i = 0; i < Settings.dailyQuests.questPool.Length; i++)
            {
                if (GameState.saveData.dailyQuests.Count(q => q.questIndex == i) == 0)
                {
                    validQuests.Add(i);
                }
            }

            return validQuests[Random.Range(0, validQuests.Count)];
        }

        #endregion
    }
}
