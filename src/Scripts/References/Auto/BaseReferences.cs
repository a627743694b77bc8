/*
 * Generic base class whose type argument is the deriving class, so typeof(T) names the concrete
 * holder whose public fields are checked.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan {
    public class BaseReferences<T> : MonoBehaviour where T : BaseReferences<T>
    {
        void OnEnable()
        {
        }

        void CheckReferences()
        {
            // Reflects over T's public fields and logs a warning naming each instance field whose
            // value is null. Static fields, such as GameReferences.playerSpawnPoint, are skipped.
            var nullFields = typeof(T).GetFields().Where(field => field.GetValue(this) == null);
            foreach (var field in nullFields)
            {
                if (!field.IsStatic)
                {
                    if (field.GetValue(this) == null)
                    {
                        Log.Warning("Please drop {0} on the {1}", field.Name, typeof(T));
                    }
                }
            }
        }
    }
}
