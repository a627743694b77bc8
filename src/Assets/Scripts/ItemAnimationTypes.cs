namespace MelteVan
{
    /// <summary>
    /// How an item lying in the level is animated.
    /// </summary>
    public enum ItemAnimationTypes
    {
        TopDown,
        Rotate,
        Scale
    }
}
