/*
 * When its block reports being connected, hides all the block's item spawn points, then tries them
 * one by one and places at most one herb or potion. A chance kept in GameState grows with each
 * failed roll and resets after a successful spawn, so item frequency carries across blocks.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(TerrainBlock_Master))]
    public class TerrainBlock_Items : MonoBehaviour
    {
        private TerrainBlock_Master terrainBlockMaster;

        /// <summary>
        /// Collected once at Awake; GetComponentsInChildren skips points that are inactive at that
        /// moment.
        /// </summary>
        private BlockItemSpawnPoint[] spawnPoints;

        private HerbsSpawnSettings herbsSpawnSettings;

        void Awake()
        {
            herbsSpawnSettings = Settings.spawnSettings.HerbsSpawnSettings;
            SetInitialReferences();
        }

        void OnEnable()
        {
            terrainBlockMaster.EventConnected += SpawnItems;
        }

        void OnDisable()
        {
            terrainBlockMaster.EventConnected -= SpawnItems;
        }

        void SetInitialReferences()
        {
            terrainBlockMaster = GetComponent<TerrainBlock_Master>();
            spawnPoints = GetComponentsInChildren<BlockItemSpawnPoint>();
        }

        void SpawnItems(Vector3 blockPosition)
        {
            var points = spawnPoints.Shuffle();

            // if no enabled point zero items will be created
            foreach (var p in points)
                p.gameObject.SetActive(false);

            // Points are tried in the order Shuffle returns. Before itemSpawnMinMiles every point
            // is skipped, so nothing spawns and the chance does not grow.
            foreach (var place in points)
            {
                if (blockPosition.x < herbsSpawnSettings.itemSpawnMinMiles) continue;

                if (Random.Range(0, 101) < GameState.currentItemSpawnChance)
                {
                    // An item left on the point from earlier is destroyed before a new one is
                    // placed.
                    place.ClearSpawnPoint();

                    if (Random.Range(0, 101) < herbsSpawnSettings.potionSpawnChance)
                    {
                        // If the chosen spawn fails, the loop moves to the next point without
                        // increasing the chance.
                        if (!SpawnPotion(place)) continue;
                    }
                    else
                    {
                        if (!SpawnHerb(place)) continue;
                    }

                    ResetSpawnChance();
                    break;
                }

                // The chance increases once per point that misses its roll, so a start of 10, a
                // step of 2 and four missed points leave 18 for the next block.
                GameState.currentItemSpawnChance += herbsSpawnSettings.chanceIncByDistance;
            }
        }

        bool SpawnHerb(BlockItemSpawnPoint place)
        {
            var herb = Settings.spawnSettings.GetRandomHerb(place.transform.position);
            if (herb == null)
            {
                Debug.LogWarning($"Herb not fount for block {Terrain_Master.LastBlockIndex}");
                return false;
            }

            // Activating the point runs its OnEnable, which hides the support objects, so
            // ActivateSpawnPoint must come afterwards to show them.
            place.gameObject.SetActive(true);
            var instance =
                MasterSingleton<PrefabContainer>.Instance.GetPrefab(
                    PrefabNames.Herb).Spawn(place.gameObject.transform);
            instance.transform.position = place.gameObject.transform.position;

            instance.GetComponent<Item_Master>().CallEventSetItemID(herb.itemID);

            OverrideSortingLayer(place, instance);

            place.ActivateSpawnPoint();

            return true;
        }

        bool SpawnPotion(BlockItemSpawnPoint place)
        {
            var potion = Settings.spawnSettings.GetRandomPotion();
            if (potion == null) return false;

            place.gameObject.SetActive(true);
            var instance =
                MasterSingleton<PrefabContainer>.Instance.GetPrefab(
                    PrefabNames.PotionSmall).Spawn(place.gameObject.transform);
            instance.transform.position = place.gameObject.transform.position;

            instance.GetComponent<Item_Master>().CallEventSetItemID(potion.id);

            place.ActivateSpawnPoint();

            return true;
        }

        void ResetSpawnChance()
        {
            GameState.currentItemSpawnChance = herbsSpawnSettings.initialSpawnChance;
        }

        /// <summary>
        /// Copies the point's sorting layer to every renderer under the item and stacks their
        /// orders downward: a point order of 5 and three renderers give 5, 4 and 3. Nothing changes
        /// if the point has no renderer.
        /// </summary>
        void OverrideSortingLayer(Component place, GameObject item)
        {
            var placeSpriteRenderer = place.GetComponent<SpriteRenderer>();
            var correction = 0;
            
            if (placeSpriteRenderer == null)
                return;
            
            foreach (var sprite in item.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.sortingLayerName = placeSpriteRenderer.sortingLayerName;
                sprite.sortingOrder = placeSpriteRenderer.sortingOrder + correction;
                correction--;
            }
        }
    }
}
