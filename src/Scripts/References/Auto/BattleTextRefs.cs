using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    /// <summary>
    /// Holds the battle text label, its icon image and a textScale number. Enabling runs
    /// CheckAsserts, which has an empty body.
    /// </summary>
    public class BattleTextRefs : AutoReferencer<BattleTextRefs>
    {
        public TextMeshPro BattleText;
        public Image Icon;
        public float textScale;

        void OnEnable()
        {
            CheckAsserts();
        }

        void CheckAsserts()
        {
        }

    }
}
