/*
 * Serializable recipe record that pairs a result item and a recipe item with its ingredient list
 * and its unlock thresholds by episode, level and miles.
 */
namespace MelteVan
{
    [System.Serializable]
    public class AlchemyRecipe
    {
        public AlchemyItemResult itemResult;
        public AlchemyItemRecipe itemRecipe;
        public AlchemyIngredient[] recipeIngredients;
        public int openOnEpisode;
        public int openOnLevel;
        public int openOnMiles;
    }
}
