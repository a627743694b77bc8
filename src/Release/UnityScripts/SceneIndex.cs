namespace MelteVan
{
    /// <summary>
    /// Build indexes of scenes loaded by index.
    /// </summary>
    public enum SceneIndex
    {
        Menu = 3
    }
}
