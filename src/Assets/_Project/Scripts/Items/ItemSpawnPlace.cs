/*
 * Spawn point holding level and chance values; removes its child TextMeshPro label on start.
 */
using TMPro;
using UnityEngine;

namespace MelteVan
{
    public class ItemSpawnPlace : MonoBehaviour
    {
        public int spawnPlaceLevel;
        public int spawnChance;
        void Start()
        {
            Destroy(gameObject.GetComponentInChildren<TextMeshPro>().gameObject);
        }
    }
}
