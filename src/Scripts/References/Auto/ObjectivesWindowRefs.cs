using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace MelteVan {
    /// <summary>
    /// Collects the objectives window: a localized title, the scroll-prepare image, the continue
    /// button, and a scrolling item list with arrows and an empty-list label.
    /// </summary>
    public class ObjectivesWindowRefs : AutoReferencer<ObjectivesWindowRefs>
    {
        public Localize titleText;

        public Image scrollPrepare;
        public UIButton continueButton;

		[Space]
		public TextMeshProUGUI emptyItemContainerText;
        public ScrollRect itemsContainer;
        public HorizontalLayoutGroup itemsLayoutGroup;
        public UIButton buttonScrollLeft;
        public UIButton buttonScrollRight;

        public TextMeshProUGUI selectedScrollTitle;
        public Button scrollRemoveButton;
        /// <summary>
        /// The selected scroll is shown through its own InventoryItemRefs, with a title and a
        /// remove button; potionBar is the grid of potion slots.
        /// </summary>
        public InventoryItemRefs selectedScrollItem;

		public GridLayoutGroup potionBar;
        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
