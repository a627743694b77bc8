/*
 * Serializable save record pairing a daily quest's pool index with whether it's completed.
 */
using System;

namespace MelteVan
{
    [Serializable]
    public class DailyQuestState
    {
        public int questIndex;
        public bool isCompleted;

        public DailyQuestState(int qIndex)
        {
            questIndex = qIndex;
            isCompleted = false;
        }
    }
}
