using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Every alchemy recipe of the game, in the order the alchemy window lists them. Held by the Settings component.
    /// </summary>
    public class AlchemyRecipes : ScriptableObject
    {
        /// <summary>
        /// Terrain_Generator takes the last matching recipe, so order decides which one wins.
        /// </summary>
        public AlchemyRecipe[] recipes = new AlchemyRecipe[0];
    }
}
