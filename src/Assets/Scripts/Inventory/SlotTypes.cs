namespace MelteVan
{
    /// <summary>
    /// Inventory slots: the bag, and the knight's equipment slots.
    /// </summary>
    public enum SlotTypes
    {
        Inventory,
        Head,
        Body,
        Shield,
        Sword,
        Foot
    }
}
