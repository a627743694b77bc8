using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MelteVan {
    /// <summary>
    /// Holds one potion bar slot's cooldown image and text, its count label and its remove button.
    /// </summary>
    public class PotionBarSlotRefs : AutoReferencer<PotionBarSlotRefs>
    {
        public Image cooldownImage;
        public TextMeshProUGUI cooldownText;
        public TextMeshProUGUI countText;
        public Button removeButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
