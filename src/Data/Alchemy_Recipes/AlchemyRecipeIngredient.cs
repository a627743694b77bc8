/*
 * Three serializable wrappers, each storing an item ID and resolving it lazily through
 * ItemsDatabase, then caching the fetched Item on the instance.
 */
namespace MelteVan
{
    [System.Serializable]
    public class AlchemyIngredient
    {
        public int itemID;
        private Item _item;
        public Item item
        {
            get
            {
                // A fetch happens when the cache is empty or holds an item whose id is 0 or less,
                // so a result like that is fetched again on each access instead of being kept.
                if (_item == null || _item.id <= 0)
                {
                    _item = ItemsDatabase.FetchItemByID(itemID);
                }

                return _item;
            }
        }
        /// <summary>
        /// Starts at one unit unless the serialized data sets another amount.
        /// </summary>
        public int amount = 1;
    }

    [System.Serializable]
    public class AlchemyItemResult
    {
        public int itemID;
        private Item _item;
        public Item item
        {
            get
            {
                if (_item == null || _item.id <= 0)
                {
                    _item = ItemsDatabase.FetchItemByID(itemID);
                }

                return _item;
            }
        }
        public int amount = 1;
    }

    [System.Serializable]
    public class AlchemyItemRecipe
    {
        public int itemID;
        private Item _item;
        public Item item
        {
            get
            {
                if (_item == null || _item.id <= 0)
                {
                    _item = ItemsDatabase.FetchItemByID(itemID);
                }

                return _item;
            }
        }
    }
}
