using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace MelteVan {
    /// <summary>
    /// One quest row in the quests window. Quest_UpdateUI fills these three texts, sets their
    /// colours and shows checkMark once the quest is completed.
    /// </summary>
    public class QuestRefs : AutoReferencer<QuestRefs>
    {
        public TextMeshProUGUI objectivesText;
        public TextMeshProUGUI progressText;
        public TextMeshProUGUI rewardText;
        public Image checkMark;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
