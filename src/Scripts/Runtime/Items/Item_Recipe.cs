/*
 * Unlocks an alchemy recipe when a recipe item is picked up, based on the current episode, level
 * and the player's x position. The unlocked recipe is added to the save data and a save is
 * requested.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    public class Item_Recipe : MonoBehaviour
    {
        private Item_Master itemMaster = null;
        private TerrainBlock_Master terrainBlockMaster = null;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            itemMaster.EventPickUpItem += PickUpItem;
        }

        private void OnDisable()
        {
            itemMaster.EventPickUpItem -= PickUpItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            terrainBlockMaster = GetComponentInParent<TerrainBlock_Master>();
        }

        private void PickUpItem()
        {
            // An id of -1 means no recipe fits, and nothing is unlocked.
            var recipeID = GetRecipeID();
            var recipeCraftData = new RecipeCraftData(recipeID);

            // The All check keeps each recipe id in the opened list once, so a second pickup of
            // the same recipe neither adds nor saves.
            if (recipeID != -1 && GameState.saveData.openedAlchemyRecipes.All(r => r.recipeID != recipeID))
            {
                GameState.saveData.openedAlchemyRecipes.Add(recipeCraftData);
                Singleton<SocialManager_Master>.Instance.CallEventSaveData();
            }
        }

        private int GetRecipeID()
        {
            // The player's x position is used as the distance travelled.
            var curMiles = MasterSingleton<Player_Master>.Instance.transform.position.x;
            // FirstOrDefault takes the first match in list order, not the closest one; with
            // recipes at 100 and 300 on this level and the player at 350, the one listed first
            // wins.
            var alchemyRecipe = Settings.alchemyRecipes.recipes.FirstOrDefault(
                r => r.openOnEpisode == GameState.currentEpisodeIndex
                     && r.openOnLevel == GameState.currentLevelIndex
                     && r.openOnMiles <= curMiles);

            if (alchemyRecipe != null)
            {
                return alchemyRecipe.itemRecipe.itemID;
            }

            return -1;
        }
    }
}
