using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the resource bar's courage label, glow effect and progress image, plus the timer
    /// label.
    /// </summary>
    public class ResourceBarRefs : AutoReferencer<ResourceBarRefs>
    {
        public TextMeshProUGUI courageText;
        public ParticleSystem courageGlow;
        public TextMeshProUGUI timerText;
        public Image courageProgressImage;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
