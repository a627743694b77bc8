using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

namespace MelteVan {
    /// <summary>
    /// Collects the resurrection window's controls: the pay and watch-ad buttons, the back button,
    /// a player position slider, and the countdown and button labels.
    /// </summary>
    public class ResurrectionWindowRefs : AutoReferencer<ResurrectionWindowRefs>
    {
        public UIButton resurrectButton;
        public UIButton resurrectForAdsButton;
        public Slider playerPositionSlider;
        public TextMeshProUGUI countdownText;
        public TextMeshProUGUI resurrectButtonText;
        public UIButton backButton;

        private void OnEnable() {
            CheckAsserts();
        }

        private void CheckAsserts() {
        }
    }
}
