/*
 * Exposes a serialized spawn settings object, assigned in the inspector, through a read-only
 * property.
 */
using UnityEngine;

namespace MelteVan
{
  public class Element_SpawnSettings : MonoBehaviour
  {
    [SerializeField] protected ObjectSpawnSettings spawnSettings;
    public ObjectSpawnSettings SpawnSettings => spawnSettings;
  }
}
