namespace MelteVan
{
    /// <summary>
    /// Names of the prefabs the PrefabContainer hands out.
    /// </summary>
    public enum PrefabNames
    {
        None,
        ShopButton,
        ShopButtonImage,
        ShopCategoryElement,
        InventoryItem,
        InventorySlot,
        SlotButton,
        BattleText,
        FloatingText,
        RecipeButton,
        PotionSmall,
        Herb,
        HerbAnimation,
        Dust,
        StinkyCloud,
        ActionBarProgress,
        InteractableProgress
    }
}
