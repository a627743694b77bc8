using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// The public reference fields that are not set (null, or a destroyed object).
        /// </summary>
        public IEnumerable<FieldInfo> GetUnsetFields()
        {
            return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                            .Where(field => !field.FieldType.IsValueType && IsUnset(field.GetValue(this)));
        }

        /// <summary>
        /// Warns about every reference field left unset.
        /// </summary>
        public void CheckReferences()
        {
            foreach (var field in GetUnsetFields())
            {
                Log.Warning("Please drop {0} on the {1}", field.Name, GetType());
            }
        }

        private static bool IsUnset(object value)
        {
            return value == null || (value is Object unityObject && unityObject == null);
        }
    }
}
