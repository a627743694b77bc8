using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan{
    /// <summary>
    /// Exposes the fortune wheel image, the spin button and the parent transform of the wheel's
    /// slots.
    /// </summary>
    public class FortuneWheelWindowRefs : AutoReferencer<FortuneWheelWindowRefs>
    {
        public Image wheelImage;
        public UIButton spinButton;
        public Transform slotsParent;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
