namespace MelteVan
{
    /// <summary>
    /// Categories of the shop.
    /// </summary>
    public enum ShopCategories
    {
        /// <summary>
        /// Members take values 0 to 2 in this order, so inserting one renumbers those after it.
        /// </summary>
        Items,
        Gold,
        Consumables
    }
}
