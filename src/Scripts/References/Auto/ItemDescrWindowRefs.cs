using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Collects the item description window's title, item images, price, level, description, bonus
    /// and two feature labels, the coin image and two action buttons.
    /// </summary>
    public class ItemDescrWindowRefs : AutoReferencer<ItemDescrWindowRefs>
    {
        public TextMeshProUGUI titleText;
        public ItemImages itemImages;

        public TextMeshProUGUI priceText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI bonusText;
        public TextMeshProUGUI feature1Text;
        public TextMeshProUGUI feature2Text;

        /// <summary>
        /// The first and second buttons each carry a UIButton, a Button, a top image and a label,
        /// so code can change their behaviour, look and text separately.
        /// </summary>
        public UIButton uiButton1;
        public Button button1;
        public Image button1Top;
        public TextMeshProUGUI button1Text;

        public Button button2;
        public UIButton uiButton2;
        public Image button2Top;
        public TextMeshProUGUI button2Text;

        public Image coinImage;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
