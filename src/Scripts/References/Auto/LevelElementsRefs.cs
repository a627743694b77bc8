using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Exposes tempParent, a GameObject slot. Enabling runs the empty CheckAsserts.
    /// </summary>
    public class LevelElementsRefs : AutoReferencer<LevelElementsRefs>
    {
        public GameObject tempParent;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
