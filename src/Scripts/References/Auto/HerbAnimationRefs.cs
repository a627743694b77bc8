using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the herb animation's CanvasGroup, the herb image and two particle systems for the glow
    /// and the craft effect.
    /// </summary>
    public class HerbAnimationRefs : AutoReferencer<HerbAnimationRefs>
    {
        public CanvasGroup herbAnimation;
        public Image herbImage;
        public ParticleSystem herbGlow;
        public ParticleSystem craftEffect;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
