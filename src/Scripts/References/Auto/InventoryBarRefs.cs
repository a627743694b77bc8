using TMPro;

namespace MelteVan
{
    /// <summary>
    /// Holds the inventory bar's health and damage labels; unlike most holders here, it defines no
    /// OnEnable.
    /// </summary>
    public class InventoryBarRefs : AutoReferencer<InventoryBarRefs>
    {
        public TextMeshProUGUI healthText;
        public TextMeshProUGUI damageText;
    }
}
