using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Exposes the full-screen overlay image. OnEnable calls the empty CheckAsserts.
    /// </summary>
    public class ScreenOverlayRefs : AutoReferencer<ScreenOverlayRefs> {
        public Image screenOverlay;

        void OnEnable() {
            CheckAsserts();
        }

        void CheckAsserts() {
        }
    }
}
