namespace MelteVan
{
    /// <summary>
    /// Direction of a moving trap (see GetReverted).
    /// </summary>
    public enum MoveDirection
    {
        None,
        Up,
        Down,
        Left,
        Right
    }
}
