/*
 * Exposes the action bar's progress fill, back and icon images as public fields. OnEnable calls
 * CheckAsserts, whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    public class ActionBarProgressRefs : AutoReferencer<ActionBarProgressRefs>
    {
        public Image ActionBarProgress;
        public Image ProgressBack;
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
