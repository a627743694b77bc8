namespace MelteVan
{
    /// <summary>
    /// Buttons of the item description window.
    /// </summary>
    public enum DescriptionButton
    {
        Ok,
        Buy,
        Sell,
        DissmissButton
    }
}
