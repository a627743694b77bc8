/*
 * Holds the alchemy button and its notification label for other scripts to read. Enabling runs the
 * empty CheckAsserts.
 */
using DoozyUI;
using TMPro;
using UnityEngine;

namespace MelteVan {
    public class AlchemyButtonRefs : AutoReferencer<AlchemyButtonRefs> {
        public TextMeshProUGUI notificationText;
        public UIButton alchemyButton;

        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }
    }
}
