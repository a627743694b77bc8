/*
 * Keeps the chosen recipe and redraws the window for it whenever EventRecipeSelected fires,
 * updating the potion title and colour, the crafted-potion slot and the four herb slots.
 * Alchemy_Craft reads selectedAlchemyRecipe from this component, so the field stays null until a
 * first selection arrives. The craft-button text event is raised last, because its handler reads
 * the selection stored here.
 */
using UnityEngine;

namespace MelteVan
{
    public class Alchemy_RecipeSelect : MonoBehaviour
    {
        [HideInInspector]
        public AlchemyRecipe selectedAlchemyRecipe;

        private AlchemyWindowRefs alchemyWindowRefs;

        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<Alchemy_Master>.Instance.EventRecipeSelected += RecipeSelected;
        }

        private void OnDisable()
        {
            if (MasterSingleton<Alchemy_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Alchemy_Master>.Instance.EventRecipeSelected -= RecipeSelected;
        }

        private void SetInitialReferences()
        {
            alchemyWindowRefs = SceneReferences.GetReference<AlchemyWindowRefs>();
        }

        private void RecipeSelected(AlchemyRecipe alchemyRecipe)
        {
            selectedAlchemyRecipe = alchemyRecipe;

            alchemyWindowRefs.potionNameTitle.text = alchemyRecipe.itemResult.item.TitleText;
            alchemyWindowRefs.potionNameTitle.color = alchemyRecipe.itemResult.item.PotionColor;

            // Passing -1 makes the result slot show only the owned count instead of "required /
            // owned".
            alchemyWindowRefs.craftedPotion.UpdateUI(selectedAlchemyRecipe.itemResult.item, -1);

            UpdateHerbSlot(1);
            UpdateHerbSlot(2);
            UpdateHerbSlot(3);
            UpdateHerbSlot(4);

            MasterSingleton<Alchemy_Master>.Instance.CallEventUpdateCraftButtonText();
        }

        private void UpdateHerbSlot(int slotIndex)
        {
            AlchemySlot herbSlot = alchemyWindowRefs.herbSlot1;
            switch (slotIndex)
            {
                case 2: herbSlot = alchemyWindowRefs.herbSlot2; break;
                case 3: herbSlot = alchemyWindowRefs.herbSlot3; break;
                case 4: herbSlot = alchemyWindowRefs.herbSlot4; break;
            }

            // Slot n shows ingredient n-1 only when the recipe has at least n ingredients; with
            // two ingredients, slots 3 and 4 are cleared. Any index other than 2, 3 or 4 falls
            // back to herbSlot1.
            if (selectedAlchemyRecipe.recipeIngredients.Length >= slotIndex)
            {
                AlchemyIngredient ingredient = selectedAlchemyRecipe.recipeIngredients[slotIndex - 1];

                herbSlot.UpdateUI(ingredient.item, ingredient.amount);
            }
            else
            {
                herbSlot.UpdateUI(null, 0);
            }
        }
    }
}
