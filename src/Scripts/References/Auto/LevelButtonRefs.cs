using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds a level select button, its three star images, the background image and the level
    /// number label.
    /// </summary>
    public class LevelButtonRefs : AutoReferencer<LevelButtonRefs>
    {
        public Button button;
        public Image star1;
        public Image star2;
        public Image star3;
        public Image buttonImage;
        public TextMeshProUGUI levelNumber;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
