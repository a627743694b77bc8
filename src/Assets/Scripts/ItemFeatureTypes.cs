namespace MelteVan
{
    /// <summary>
    /// Features an item gives the knight (items.json stores the value as an int).
    /// </summary>
    public enum ItemFeatureTypes
    {
        None,
        PotionStrength,
        PotionDuration,
        AttackStrength,
        AttackSpeed,
        AdditionalHealth,
        StunDuration,
        IgnoreStun,
        RunSpeed,
        JumpHeight,
        DamageReduction,
        Crit
    }
}
