/*
 * UpdateUI binds an AlchemyRecipe to the button. It takes the potion from the recipe's result,
 * fills in the name and the three sprite layers (only the middle one is tinted with the potion
 * color), refreshes the new mark from the save data, and wires the click to SelectRecipe, which
 * passes the recipe to the Alchemy_Master's recipe-selected event. The click listener is only
 * attached if Awake has already found a UIButton in the children.
 */
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    /// <summary>
    /// A recipe in the alchemy window's list: shows the potion it makes, marks it new until it is first crafted,
    /// and selects it on click.
    /// </summary>
    public class RecipeButton : MonoBehaviour
    {
        public Image itemImageBack;
        public Image itemImageMiddle;
        public Image itemImageTop;
        public TextMeshProUGUI itemNameText;
        public GameObject newMark;

        [HideInInspector] public AlchemyRecipe recipe;

        private UIButton uiButton;

        private void Awake()
        {
            uiButton = GetComponentInChildren<UIButton>();
        }

        public void UpdateUI(AlchemyRecipe alchemyRecipe)
        {
            recipe = alchemyRecipe;
            Item potion = recipe.itemResult.item;

            if (itemNameText != null)
            {
                itemNameText.text = potion.TitleText;
                itemNameText.color = potion.PotionColor;
            }

            SetImage(itemImageBack, potion.BackSprite, Color.white);
            SetImage(itemImageMiddle, potion.MiddleSprite, potion.PotionColor);
            SetImage(itemImageTop, potion.TopSprite, Color.white);

            UpdateNewMark();

            // Clearing first stops a reused button from gaining SelectRecipe a second time, so one
            // click raises the event once; this also removes any other listeners on that UIButton.
            RemoveListeners();
            if (uiButton != null)
            {
                uiButton.OnClick.AddListener(SelectRecipe);
            }
        }

        public void SelectRecipe()
        {
            if (recipe != null)
            {
                MasterSingleton<Alchemy_Master>.Instance.CallEventRecipeSelected(recipe);
            }
        }

        public void UpdateNewMark()
        {
            if (newMark == null || recipe == null)
            {
                return;
            }

            // The saved entry is matched by recipe.itemRecipe.itemID, not by the result potion's
            // ID; a recipe with no saved entry is marked new, the same as one with craftCount 0.
            var craftData = GameState.saveData.openedAlchemyRecipes.FirstOrDefault(r => r.recipeID == recipe.itemRecipe.itemID);
            newMark.SetActive(craftData == null || craftData.craftCount == 0);
        }

        public void RemoveListeners()
        {
            if (uiButton != null)
            {
                uiButton.OnClick.RemoveAllListeners();
            }
        }

        private static void SetImage(Image image, Sprite sprite, Color color)
        {
            if (image == null)
            {
                return;
            }

            image.sprite = sprite;
            // With no sprite, the image becomes fully transparent white instead of showing an
            // empty tinted box.
            image.color = sprite != null ? color : Colors.GetChangedAlpha(Color.white, 0);
        }
    }
}
