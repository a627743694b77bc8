using DoozyUI;
using TMPro;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds the daily reward window, its close button, and the labels for today's and tomorrow's
    /// gold and crystals plus the days left. Enabling calls the empty CheckAsserts.
    /// </summary>
    public class DailyRewardWindowRefs : AutoReferencer<DailyRewardWindowRefs>
    {
        public TextMeshProUGUI todayGoldText;
        public TextMeshProUGUI todayCrystalText;
        public TextMeshProUGUI tomorrowGoldText;
        public TextMeshProUGUI tomorrowCrystalText;
        public TextMeshProUGUI daysLeftText;
        public UIElement dailyRewardWindow;
        public UIButton closeButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
