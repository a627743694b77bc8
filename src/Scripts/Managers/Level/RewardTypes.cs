namespace MelteVan
{
    /// <summary>
    /// What a reward (daily reward, fortune wheel, quests) gives.
    /// </summary>
    public enum RewardTypes
    {
        Gold,
        Crystals,
        Courage,
        Items
    }
}
