using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the play window's title and its results scroll references.
    /// </summary>
    public class PlayWindowRefs : AutoReferencer<PlayWindowRefs>
    {
        public TextMeshProUGUI titleText;
        public ResultsScrollRefs resultsScroll;
        /// <summary>
        /// Header and Space only shape the Inspector, grouping the buttons panel and the seven
        /// navigation buttons under a Buttons heading.
        /// </summary>
        [Header("Buttons")]
        [Space]
        public GameObject buttonsPanel;
        public UIButton nextLevelButton;
        public UIButton backButton;
        public UIButton shareButton;
        public UIButton replayButton;
        public UIButton playAgainButton;
        public UIButton menuButton;
        public UIButton settingsButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
