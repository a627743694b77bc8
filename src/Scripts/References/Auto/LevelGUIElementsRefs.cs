using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

namespace MelteVan {
    /// <summary>
    /// Holds the in-level HUD: the action bar group, damage overlay, countdown, health bar and
    /// text, pause button and treasure arrows.
    /// </summary>
    public class LevelGUIElementsRefs : AutoReferencer<LevelGUIElementsRefs>
    {
        public Transform actionBarGroup;
        public Image damageScreen;
        public TextMeshProUGUI countdown;
        public Image healthProgressBar;
        public TextMeshProUGUI healthBarText;
        public Button pauseButton;
        public RectTransform pauseButtonRectTransform;
        public HorizontalLayoutGroup treasureArrows;

        void OnEnable()
        {
            CheckAsserts();
            // In the editor the FPS counter is left as it is.
            if (Application.isEditor)
            {
                return;
            }
            // In builds, the first FPSCounter found among the children is deactivated; if there is
            // none, nothing happens.
            FPSCounter fpsCounter = GetComponentInChildren<FPSCounter>();
            if (fpsCounter != null)
            {
                fpsCounter.gameObject.SetActive(false);
            }
        }

        void CheckAsserts()
        {
        }
    }
}
