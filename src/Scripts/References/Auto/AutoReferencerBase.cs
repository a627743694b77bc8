using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// Base of the *Refs components: each holds the references of one part of the scene's UI or level,
    /// set in the inspector. SceneReferences keeps them in an AutoReferencerBase[] and hands them out by
    /// their exact type.
    /// </summary>
    public abstract class AutoReferencerBase : MonoBehaviour
    {
    }
}
