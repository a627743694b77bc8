namespace MelteVan
{
    /// <summary>
    /// Daily quests: each name is part of its Quest_<name> component and of its term "Quests/<name>".
    /// </summary>
    public enum QuestNames
    {
        Gold,
        Miles,
        Obelisk,
        PickupItems,
        CraftPotions,
        Chest
    }
}
