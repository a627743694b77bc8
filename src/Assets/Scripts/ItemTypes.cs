namespace MelteVan
{
    /// <summary>
    /// Kinds of items (items.json stores the value as an int).
    /// </summary>
    public enum ItemTypes
    {
        None,
        Undefined,
        Equipment,
        Scroll,
        Potion,
        Ingredient,
        Gold,
        Crystals,
        Key,
        Other
    }
}
