using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the in-level info panel: the score and gold panel, the active scroll's item, its flame
    /// and glow effects and images, and the miles label.
    /// </summary>
    public class InfoPanelRefs : AutoReferencer<InfoPanelRefs>
    {
        public RectTransform scoreGoldPanel;
        public Item_Master activeScroll;
        public ParticleSystem scrollFlame;
        public ParticleSystem scrollGlow;
        public Image scrollImage;
        public Image scrollIconImage;
        public TextMeshProUGUI milesText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
