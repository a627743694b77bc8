/*
 * Spawns at most one element per call from one of a block's slots, charging its weight against a
 * per-type budget shared by the caller. Awake checks the slots and computes their aggregate
 * settings once, and each enable hides every slot object and clears the deactivated flag. Chest
 * and gold use global GameState chances that reset on success and grow on a miss. Traps use a
 * per-slot chance that rises with distance, and Combined picks a slot unconditionally. A gold or
 * chest spawn also switches off the spawn point that owns the spawned objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class BlockSpawnPoint : MonoBehaviour
    {
        public SpawnPointType spawnPointType;

        [SerializeField] protected BlockSpawnPointSlot[] spawnPointSlots;

        /// <summary>
        /// Guards CalculateSpawnSettings, because the slot lists are appended to on every
        /// calculation and a second run would double the summed weights.
        /// </summary>
        private bool settingsCalculated;
        private TreasureSpawnSettings treasureSpawnSettings;

        /// <summary>
        /// Set when another spawn point claims this one's objects; SpawnElements does nothing until
        /// the next OnEnable clears it.
        /// </summary>
        private bool deactivated;

        void Awake()
        {
            treasureSpawnSettings = Settings.spawnSettings.TreasureSpawnSettings;
            CheckSpawnPointsSlots();
            CalculateSpawnSettings();
        }

        void OnEnable()
        {
            DisableAllObjectsInSpawnPoint();

            deactivated = false;
        }

        /// <summary>
        /// elementsWeights holds the remaining weight budget per SpawnPointType and must contain
        /// this point's type, since every path reads it through the indexer.
        /// </summary>
        public void SpawnElements(Vector3 blockPosition, ref Dictionary<SpawnPointType, int> elementsWeights)
        {
            if (deactivated) return;

            switch (spawnPointType)
            {
                case SpawnPointType.Chest:
                {
                    SpawnChests(blockPosition, ref elementsWeights);
                    break;
                }
                case SpawnPointType.Gold:
                {
                    SpawnGold(blockPosition, ref elementsWeights);
                    break;
                }
                case SpawnPointType.Combined:
                {
                    SpawnCombined(blockPosition, ref elementsWeights);
                    break;
                }
                default:
                {
                    SpawnTrapsAndInteractables(blockPosition, ref elementsWeights);
                    break;
                }
            }
        }

        void SpawnChests(Vector3 blockPosition, ref Dictionary<SpawnPointType, int> elementsWeights)
        {
            // Candidates are slots whose minMile is at most the block's x, tried in the order
            // Shuffle returns.
            var slots = spawnPointSlots.Where(s => s.minMile <= blockPosition.x).ToArray().Shuffle();
            // A slot is tried only if its weight fits the remaining budget. The first successful
            // roll spawns it and returns, so at most one chest comes from this point per call.
            foreach (var slot in slots)
            {
                // slots filtered
                if (slot.weight <= elementsWeights[spawnPointType])
                {
                    // Int Random.Range excludes 101, so the roll is 0 to 100 and a chance of 30
                    // passes on 30 of 101 values.
                    if (Random.Range(0, 101) < GameState.chestSpawnChance)
                    {
                        GameState.chestSpawnChance = treasureSpawnSettings.initialChestSpawnChance;
                        elementsWeights[spawnPointType] -= SpawnElementInSlot(slot);
                        return;
                    }
                }
            }
            // This line is reached when nothing spawned, including when no slot was eligible. The
            // chance grows once per call: a chance of 10 with a step of 5 becomes 15, then 20,
            // until a success resets it.
            GameState.chestSpawnChance += treasureSpawnSettings.increaseChestSpawnChanceByDistance;
        }

        void SpawnGold(Vector3 blockPosition, ref Dictionary<SpawnPointType, int> elementsWeights)
        {
            var slots = spawnPointSlots.Where(s => s.minMile <= blockPosition.x).ToArray().Shuffle();
            foreach (var slot in slots)
            {
                // slots filtered
                if (slot.weight <= elementsWeights[spawnPointType])
                {
                    if (Random.Range(0, 101) < GameState.goldSpawnChance)
                    {
                        GameState.goldSpawnChance = treasureSpawnSettings.initialGoldSpawnChance;
                        elementsWeights[spawnPointType] -= SpawnElementInSlot(slot);
                        return;
                    }
                }
            }
            GameState.goldSpawnChance += treasureSpawnSettings.increaseGoldSpawnChanceByDistance;
        }

        /// <summary>
        /// Picks one slot with no chance roll and no budget check, and subtracts its weight in
        /// every case.
        /// </summary>
        void SpawnCombined(Vector3 blockPosition, ref Dictionary<SpawnPointType, int> elementsWeights)
        {
            var slots = spawnPointSlots.Shuffle();
            // If no slot has reached its minMile yet, the full slot set is used instead of a
            // filtered one.
            if (slots.Length == 0)
                return;

            // filter by require distance
            if (slots.Count(s => s.minMile <= blockPosition.x) > 0)
                slots = slots.Where(s => s.minMile <= blockPosition.x).ToArray().Shuffle();
            
            var selectedSlot = Random.Range(0, slots.Length);
            elementsWeights[spawnPointType] -= SpawnElementInSlot(slots[selectedSlot]);
        }

        void SpawnTrapsAndInteractables(Vector3 blockPosition, ref Dictionary<SpawnPointType, int> elementsWeights)
        {
            // Noob mode is cleared first, so the weight check below already uses full weights once
            // the block is far enough.
            UpdateNoobModeState(blockPosition.x);

            var slots = spawnPointSlots.Where(s => s.minMile <= blockPosition.x).ToArray().Shuffle();
            foreach (var slot in slots)
            {
                if (GetSlotWeight(slot) <= elementsWeights[spawnPointType])
                {
                    // The cast applies to blockPosition.x before the division. For example, x 3000
                    // with a step of 1000 gives 3, and a slot chance of 20 with a gain of 5 gives
                    // 20 + 15 = 35.
                    var spawnTrapDistance = (int) blockPosition.x / Settings.difficultySettings.DiffIncreaseDistance;
                    var trapChance = slot.chance + (int) (slot.gain * spawnTrapDistance);

                    if (Random.Range(0, 101) < trapChance)
                    {
                        var trapWeight = SpawnElementInSlot(slot);
                        elementsWeights[spawnPointType] -= trapWeight;
                        
                        // Stops after the first spawned slot; if no roll succeeds, nothing spawns
                        // and the budget is unchanged.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// In noob mode the weight is scaled and floored, so a weight of 5 with a reduction of 0.5
        /// gives 2.
        /// </summary>
        float GetSlotWeight(BlockSpawnPointSlot slot)
        {
            var resultWeight = slot.weight;
            if (GameState.saveData.noobModeEnabled)
                resultWeight =
                    Mathf.FloorToInt(slot.weight * Settings.difficultySettings.noobModeWeightReduction);
            return resultWeight;
        }

        void UpdateNoobModeState(float blockPositionX)
        {
            if(GameState.saveData.noobModeEnabled && blockPositionX >= Settings.difficultySettings.noobModeMilesCount)
                GameState.saveData.noobModeEnabled = false;
        }

        /// <summary>
        /// Activates every object in the slot and returns the weight to charge, using the same
        /// noob-mode reduction as GetSlotWeight.
        /// </summary>
        int SpawnElementInSlot(BlockSpawnPointSlot trapSlot)
        {
            var addedToDeactivationTransforms = new List<Transform>();
            
            foreach (var trap in trapSlot.objects)
            {
                if (spawnPointType == SpawnPointType.Gold || spawnPointType == SpawnPointType.Chest)
                {
                    // For gold and chest, each distinct parent other than this point is handled
                    // once. The spawn point found from that object upward is deactivated and
                    // spawns nothing until it is re-enabled.
                    if (trap.gameObject.transform.parent != transform &&
                        !addedToDeactivationTransforms.Contains(trap.gameObject.transform.parent))
                    {
                        addedToDeactivationTransforms.Add(trap.gameObject.transform.parent);
                        DisableObjectsInParentSlot(trap.gameObject);
                    }
                }

                // Enabling happens after the deactivation call, so an object that the other point
                // also lists and has just disabled still ends up active.
                trap.gameObject.SetActive(true);
            }


            var slotWeight = trapSlot.weight;
            if (GameState.saveData.noobModeEnabled)
                slotWeight = Mathf.FloorToInt(trapSlot.weight * Settings.difficultySettings.noobModeWeightReduction);

            return slotWeight;
        }

        private void DisableObjectsInParentSlot(GameObject trapGameObject)
        {
            var spawnPoint = trapGameObject.GetComponentInParent<BlockSpawnPoint>();
            if (spawnPoint != null)
                spawnPoint.DeactivateSlot();
        }

        public void DeactivateSlot()
        {
            deactivated = true;
            DisableAllObjectsInSpawnPoint();
        }

        void DisableAllObjectsInSpawnPoint()
        {
            foreach (var spawnPointSlot in spawnPointSlots)
            {
                foreach (var trap in spawnPointSlot.objects)
                {
                    // Null entries are logged and skipped so the remaining objects are still
                    // disabled.
                    if (trap == null)
                    {
                        Debug.LogError("In spawn point " + name + " doesn't set traps");
                        continue;
                    }

                    if (trap.gameObject == null)
                    {
                        Debug.LogError("In trap " + trap.name + " doesn't attach gameObject");
                        continue;
                    }

                    trap.gameObject.SetActive(false);
                }
            }
        }

        void CalculateSpawnSettings()
        {
            if (settingsCalculated) return;
            foreach (var spawnPointSlot in spawnPointSlots)
            {
                spawnPointSlot.CalculateSpawnSetting(spawnPointType);
            }

            settingsCalculated = true;
        }

        void CheckSpawnPointsSlots()
        {
            var block = GetComponentInParent<TerrainBlock_Master>();

            if (settingsCalculated) return;
            foreach (var spawnPointSlot in spawnPointSlots)
            {
                spawnPointSlot.CheckSpawnPoints(block, gameObject);
            }
        }
    }
}
