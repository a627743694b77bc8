namespace MelteVan
{
    /// <summary>
    /// How a daily quest's objective is counted.
    /// </summary>
    public enum QuestObjectivesType
    {
        None,
        Int,
        Time,
        Proc
    }
}
