namespace MelteVan
{
    /// <summary>
    /// Kinds of the knight's buffs and debuffs (potions, scrolls, traps).
    /// </summary>
    public enum BuffTypes
    {
        None,
        Speed,
        Jump,
        CanNotJump,
        CanNotStop,
        DamageProtection,
        StunProtection,
        Slow,
        Time,
        Gecko,
        Strength,
        Stink,
        Insight,
        Greed
    }
}
