/*
 * Applies one palette colour from RogueCrossPromo to an optional Image and label on Start and
 * again on every colorsChanged, then unsubscribes on destroy. Instance must be set by Awake
 * beforehand.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RCP {
    public class RogueCrossPromo_GetColor : MonoBehaviour {
        public RogueCrossPromo.ColorType colorType;
        public Image image;
        public TextMeshProUGUI label;

        void Start() {
            RogueCrossPromo.Instance.colorsChanged += SetColor;
            SetColor();
        }

        void SetColor() {
            Color col = RogueCrossPromo.Instance.GetColor(colorType);
            if (image) {
                image.color = col;
            }
            if (label) {
                label.color = col;
            }

        }

        private void OnDestroy() {
            RogueCrossPromo.Instance.colorsChanged -= SetColor;
        }
    }
}
