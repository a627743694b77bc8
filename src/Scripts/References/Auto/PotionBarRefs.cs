using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Holds the potion bar's RectTransform and CanvasGroup. OnEnable calls the empty CheckAsserts.
    /// </summary>
    public class PotionBarRefs : AutoReferencer<PotionBarRefs>
    {
        public RectTransform potionBar;
        public CanvasGroup potionBarCanvasGroup;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
