namespace MelteVan
{
    /// <summary>
    /// What a terrain block's spawn point spawns.
    /// </summary>
    public enum SpawnPointType
    {
        Chest,
        Trap,
        Interactable,
        Gold,
        Combined
    }
}
