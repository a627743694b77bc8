using System;

namespace MelteVan
{
    /// <summary>
    /// An opened alchemy recipe and how many times it has been crafted (part of SaveData).
    /// </summary>
    [Serializable]
    public class RecipeCraftData
    {
        public int recipeID;
        public int craftCount;

        public RecipeCraftData(int recipeID)
        {
            this.recipeID = recipeID;
            craftCount = 0;
        }
    }
}
