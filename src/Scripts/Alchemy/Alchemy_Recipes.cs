/*
 * Manages the recipe button list and the unlocked recipes stored in save data. At start it makes
 * sure the starting recipe is saved as opened. Each time the window is shown, the old buttons are
 * recycled and the list is rebuilt from the configured recipes, skipping unopened ones unless
 * freePurchases is set, and the first button shown is selected. After a craft each button's new
 * mark is refreshed, and after a scene load the alchemy notification is raised when an opened but
 * never-crafted recipe can be made from the inventory.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class Alchemy_Recipes : MonoBehaviour
    {
        public int startRecipeID;

        private AlchemyWindowRefs alchemyWindowRefs;

        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<Alchemy_Master>.Instance.EventShowAlchemyWindow += ShowAlchemyWindow;
            MasterSingleton<Alchemy_Master>.Instance.EventPotionCrafted += RefreshRecipesButtons;
            MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded += CheckNewRecipes;
        }

        private void OnDisable()
        {
            // The two masters are checked separately, so a missing Alchemy_Master does not stop
            // the GameManager unsubscribe.
            if (MasterSingleton<GameManager_Master>.Instance != null)
            {
                MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded -= CheckNewRecipes;
            }

            if (MasterSingleton<Alchemy_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Alchemy_Master>.Instance.EventShowAlchemyWindow -= ShowAlchemyWindow;
            MasterSingleton<Alchemy_Master>.Instance.EventPotionCrafted -= RefreshRecipesButtons;
        }

        private void SetInitialReferences()
        {
            alchemyWindowRefs = SceneReferences.GetReference<AlchemyWindowRefs>();
        }
        private void Start()
        {
            AddListeners();
            AddFirstRecipe();
        }

        private void AddFirstRecipe()
        {
            // This check keeps repeated starts from adding a second entry for the starting recipe.
            bool alreadyOpened = GameState.saveData.openedAlchemyRecipes.Any(r => r.recipeID == startRecipeID);
            if (alreadyOpened)
            {
                return;
            }

            RecipeCraftData newRecipeCraftData = new RecipeCraftData(startRecipeID);

            GameState.saveData.openedAlchemyRecipes.Add(newRecipeCraftData);
        }

        private void ShowAlchemyWindow()
        {
            ClearAllRecipesContent();
            FillAllRecipesContent();

            MasterSingleton<GameManager_Master>.Instance.CallEventHideAlchemyNotification(1);
        }

        private void ClearAllRecipesContent()
        {
            var children = new System.Collections.Generic.List<GameObject>();

            // Children are gathered first and recycled afterwards, so the transform is not changed
            // while it is being enumerated; each button's listeners are removed before it is
            // recycled.
            foreach (Transform child in alchemyWindowRefs.allRecieptsContent.gameObject.transform)
            {
                child.GetComponent<RecipeButton>().RemoveListeners();
                children.Add(child.gameObject);
            }

            children.ForEach(child => child.Recycle());
        }

        private void FillAllRecipesContent()
        {
            GameObject recipeButtonPrefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.RecipeButton);

            // Becomes true once a button has been selected; only the first spawned button calls
            // SelectRecipe, which fills the herb slots.
            bool firstRecipe = false;
            foreach (AlchemyRecipe recipe in Settings.alchemyRecipes.recipes)
            {
                if (!Settings.gameSettings.freePurchases && !IsRecipeOpened(recipe))
                {
                    continue;
                }

                GameObject recipeButtonInstance = recipeButtonPrefab.Spawn(alchemyWindowRefs.allRecieptsContent.transform);
                recipeButtonInstance.transform.localScale = Vector3.one;
                recipeButtonInstance.name = "Recipe Button " + recipe.itemRecipe.itemID;

                RecipeButton button = recipeButtonInstance.GetComponent<RecipeButton>();
                button.UpdateUI(recipe);

                if (!firstRecipe)
                {
                    firstRecipe = true;
                    button.SelectRecipe();
                }
            }
        }

        private void RefreshRecipesButtons()
        {
            foreach (Transform child in alchemyWindowRefs.allRecieptsContent.gameObject.transform)
            {
                child.GetComponent<RecipeButton>().UpdateNewMark();
            }
        }

        private bool IsRecipeOpened(AlchemyRecipe recipe)
        {
            // Opened recipes are matched on the recipe item's ID, the same key used for craft
            // counts.
            return GameState.saveData.openedAlchemyRecipes.Exists(r => r.recipeID == recipe.itemRecipe.itemID);
        }

        private void AddListeners()
        {
            alchemyWindowRefs.buttonScrollLeft.OnClick.AddListener(ScrollLeft);
            alchemyWindowRefs.buttonScrollRight.OnClick.AddListener(ScrollRight);
        }

        private void CheckNewRecipes()
        {
            // Only recipes never crafted count; a recipe crafted once stays silent even if its
            // ingredients are in stock.
            if (GameState.saveData.openedAlchemyRecipes.Where(r => r.craftCount == 0).Any(r => PlayerHaveIngridients(r.recipeID)))
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventShowAlchemyNotification();
            }
        }

        public void ScrollLeft()
        {
            StaticFunctions.ScrollRectMoveLeft(alchemyWindowRefs.recieptsContentScroll, 5, 0.7f, Ease.OutQuad);
        }

        public void ScrollRight()
        {
            StaticFunctions.ScrollRectMoveRight(alchemyWindowRefs.recieptsContentScroll, 5, 0.7f, Ease.OutQuad);
        }

        /// <summary>
        /// Finds the recipe by its recipe item ID and returns false for an unknown ID or as soon as
        /// any ingredient falls short; a recipe with no ingredients returns true. Here counts are
        /// queried by item ID rather than by Item.
        /// </summary>
        public bool PlayerHaveIngridients(int recipeID)
        {         
            AlchemyRecipe Recipe = Settings.alchemyRecipes.recipes.FirstOrDefault(r => r.itemRecipe.itemID == recipeID);
            if (Recipe == null)
            {
                return false;
            }

            foreach (AlchemyIngredient ingredient in Recipe.recipeIngredients)
            {
                if (MasterSingleton<Inventory_Master>.Instance.GetItemAmount(ingredient.itemID) < ingredient.amount)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
