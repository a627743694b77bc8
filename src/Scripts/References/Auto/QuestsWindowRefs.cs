using DoozyUI;
using UnityEngine;
namespace MelteVan {
    /// <summary>
    /// quests holds one row per daily quest slot; Quest_UpdateUI indexes it by the quest's position
    /// in the saved daily list.
    /// </summary>
    public class QuestsWindowRefs : AutoReferencer<QuestsWindowRefs>
    {
        public UIElement questsWindow;
        public QuestRefs[] quests;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
