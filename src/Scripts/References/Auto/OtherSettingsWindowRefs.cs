using DoozyUI;
using UnityEngine;

namespace MelteVan {
    /// <summary>
    /// Exposes the restore purchases button. Enabling runs CheckAsserts, whose body is empty.
    /// </summary>
    public class OtherSettingsWindowRefs : AutoReferencer<OtherSettingsWindowRefs>
    {
        public UIButton restorePurchasesButton;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
