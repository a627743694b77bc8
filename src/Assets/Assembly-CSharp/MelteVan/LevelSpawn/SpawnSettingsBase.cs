/*
 * Exposes a serialized object spawn settings asset as a read-only property for other components.
 */
using UnityEngine;

namespace MelteVan
{
    public class SpawnSettingsBase : MonoBehaviour
    {
        [SerializeField] protected ObjectSpawnSettings spawnSettings;

        public ObjectSpawnSettings SpawnSettings => spawnSettings;
    }
}
