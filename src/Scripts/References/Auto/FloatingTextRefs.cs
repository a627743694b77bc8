using TMPro;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds a floating text's label and RectTransform.
    /// </summary>
    public class FloatingTextRefs : AutoReferencer<FloatingTextRefs>
    {
        public TextMeshProUGUI text;
        public RectTransform rectTransform;
        /// <summary>
        /// HideInInspector keeps textScale and floatingText out of the Inspector; they are meant to
        /// be set from code.
        /// </summary>
        [HideInInspector]
        public float textScale;
        [HideInInspector]
        public FloatingText floatingText;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
