using System;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The pool daily quests are drawn from; Quest_Config copies an entry by its index. Held by the Settings component.
    /// </summary>
    public class DailyQuests : ScriptableObject
    {
        [Serializable]
        public class QuestConfig
        {
            public QuestNames questName;
            public QuestObjectivesType questObjectivesType = QuestObjectivesType.Int;
            public int questObjectivesNumber;
            [Tooltip("Crystals paid when the quest is completed")]
            public int reward;
        }

        public QuestConfig[] questPool = new QuestConfig[0];
    }
}
