namespace MelteVan
{
    /// <summary>
    /// Side of a terrain block's hook.
    /// </summary>
    public enum Side
    {
        Left,
        Right
    }
}
