using DoozyUI;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Holds the loading overlay element and its CanvasGroup. OnEnable calls the empty
    /// CheckAsserts.
    /// </summary>
    public class LoadOverlayRefs : AutoReferencer<LoadOverlayRefs>
    {
        public UIElement loadOverlay;
        public CanvasGroup loadOverlayCanvasGroup;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
