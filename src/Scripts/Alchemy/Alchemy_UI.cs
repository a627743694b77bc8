/*
 * Refreshes the alchemy window's counts whenever EventUpdateUI fires: each herb slot and the
 * crafted-potion slot recompute owned amounts from the inventory, and then the craft-button text
 * is updated. The slots reuse the items and required amounts stored when the recipe was selected,
 * so no recipe lookup happens here.
 */
using UnityEngine;

namespace MelteVan
{
    public class Alchemy_UI : MonoBehaviour
    {
        private AlchemyWindowRefs alchemyWindowRefs;

        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<Alchemy_Master>.Instance.EventUpdateUI += UpdateUI;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Alchemy_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Alchemy_Master>.Instance.EventUpdateUI -= UpdateUI;
        }

        private void SetInitialReferences()
        {
            alchemyWindowRefs = SceneReferences.GetReference<AlchemyWindowRefs>();
        }

        private void UpdateUI()
        {
            alchemyWindowRefs.herbSlot1.UpdateAmountText();
            alchemyWindowRefs.herbSlot2.UpdateAmountText();
            alchemyWindowRefs.herbSlot3.UpdateAmountText();
            alchemyWindowRefs.herbSlot4.UpdateAmountText();
            alchemyWindowRefs.craftedPotion.UpdateAmountText();
            // Raised last so the button label matches the counts just drawn.
            MasterSingleton<Alchemy_Master>.Instance.CallEventUpdateCraftButtonText();
        }
    }
}
