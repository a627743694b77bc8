using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Exposes the background and UI cameras as public fields. OnEnable calls the empty
    /// CheckAsserts.
    /// </summary>
    public class CamerasRefs : AutoReferencer<CamerasRefs>
    {
        public Camera backgroundCamera;
        public Camera uiCamera;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
