using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds a progress circle and its icon, plus originColor, a colour field stored alongside
    /// them.
    /// </summary>
    public class ProgressCircleRefs : AutoReferencer<ProgressCircleRefs>
    {
        public Color originColor;
        public Image ProgressCircle;
        public Image ProgressIcon;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
