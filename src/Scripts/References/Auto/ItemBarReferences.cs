using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds an item bar's visuals: a 3D icon as a MeshRenderer and MeshFilter, a UI icon image,
    /// the progress bar and the button image.
    /// </summary>
    public class ItemBarReferences : AutoReferencer<ItemBarReferences>
    {
        public MeshRenderer Icon;
        public Image ProgressBar;
        public Image ButtonImage;
        public MeshFilter iconMeshFilter;
        public Image iconImage;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
