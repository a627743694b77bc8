using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Collects the confirmation window's title, message and two buttons for other scripts to fill
    /// in.
    /// </summary>
    public class ConfirmationWindowRefs : AutoReferencer<ConfirmationWindowRefs>
    {
        public TextMeshProUGUI confirmationText;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI button1Text;
        public TextMeshProUGUI button2Text;
        public Image button1Top;
        public Image button2Top;
        /// <summary>
        /// Each button is held both as a DoozyUI UIButton and as a Unity UI Button, next to its top
        /// image and label.
        /// </summary>
        public UIButton uiButton1;
        public UIButton uiButton2;
        public Button button1;
        public Button button2;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
