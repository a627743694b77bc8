using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Gathers the alchemy window's widgets for other scripts: the crafted-potion slot, four herb
    /// slots, the title, the craft button's parts, the recipes scroll with its left and right
    /// buttons, a glow effect and the window element itself.
    /// </summary>
    public class AlchemyWindowRefs : AutoReferencer<AlchemyWindowRefs> {
        public AlchemySlot craftedPotion;
        public AlchemySlot herbSlot1;
        public AlchemySlot herbSlot2;
        public AlchemySlot herbSlot3;
        public AlchemySlot herbSlot4;
        public TextMeshProUGUI potionNameTitle;
        public UIButton craftButton;
        public TextMeshProUGUI craftButtonText;
        public Image craftButtonTop;
        /// <summary>
        /// The recipes list is referenced both as its layout group and as its RectTransform, so
        /// code can change either its layout or its size and position.
        /// </summary>
        public HorizontalLayoutGroup allRecieptsContent;
        public RectTransform allRecieptsContentTransform;
        public ScrollRect recieptsContentScroll;
        public UIButton buttonScrollLeft;
        public UIButton buttonScrollRight;
        public ParticleSystem potionGlow;
        public UIElement alchemyWindow;

        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }

    }
}
