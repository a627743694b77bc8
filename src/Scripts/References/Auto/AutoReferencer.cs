namespace MelteVan
{
    /// <summary>
    /// Typed base of the *Refs components (QuestRefs : AutoReferencer&lt;QuestRefs&gt;).
    /// </summary>
    public abstract class AutoReferencer<T> : AutoReferencerBase where T : AutoReferencer<T>
    {
    }
}
