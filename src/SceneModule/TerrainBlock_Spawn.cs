/*
 * When its block raises EventConnected at a position, this component works out how much weight of
 * each element type the block may spawn, then lets each child spawn point spend from those budgets
 * in turn. The child BlockSpawnPoint components are gathered and passed through Shuffle once in
 * Awake. The handler is subscribed in OnEnable and removed in OnDisable. The weight dictionary is
 * rebuilt on every connect and handed by ref to each spawn point. Before and after spawning, the
 * newest record in Terrain_Master's debug list is given the starting budgets and then the spent
 * amounts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
  [RequireComponent(typeof(TerrainBlock_Master))]
  public class TerrainBlock_Spawn : MonoBehaviour
  {
    private TerrainBlock_Master terrainBlockMaster;
    private BlockSpawnPoint[] spawnPoints;
    /// <summary>
    /// Remaining weight budget per spawn point type for the current placement. Spawn points receive
    /// it by ref, and whatever is left afterwards is compared with the starting values.
    /// </summary>
    private Dictionary<SpawnPointType, int> elementsWeights;

    #region Init

    private void Awake()
    {
      FillSpawnPoints();
    }

    private void FillSpawnPoints()
    {
      var points = GetComponentsInChildren<BlockSpawnPoint>();

      // The points are collected only here, so the order set by Shuffle is kept for the
      // component's lifetime. Children added after Awake are never visited.
      spawnPoints = points.Shuffle();
    }

    private void OnEnable()
    {
      // The master is looked up before subscribing, so the subscription below always has a target,
      // even on the first enable.
      SetInitialReferences();
      terrainBlockMaster.EventConnected += SpawnElementsInBlockSpawnPoints;
    }

    private void OnDisable()
    {
      terrainBlockMaster.EventConnected -= SpawnElementsInBlockSpawnPoints;
    }

    private void SetInitialReferences()
    {
      terrainBlockMaster = GetComponent<TerrainBlock_Master>();
    }

    #endregion

    #region Element Spawning

    private void SpawnElementsInBlockSpawnPoints(Vector3 blockPosition)
    {
      FillElementWeights(blockPosition);

      UpdateDebugBlockInfo(blockPosition, false);

      foreach (var point in spawnPoints)
      {
        // A zero budget skips the point. Combined starts at int.MaxValue, so it passes this check
        // unless a spawn point drives it down to zero.
        if (elementsWeights[point.spawnPointType] != 0)
          point.SpawnElements(blockPosition, ref elementsWeights);
      }

      UpdateDebugBlockInfo(blockPosition, true);
    }

    private void UpdateDebugBlockInfo(Vector3 blockPosition, bool updateSpawned)
    {
      // Terrain_Generator.AddNewChunk adds the block's debug record before it calls
      // CallEventConnected, so the last record belongs to the block being filled.
      if (Terrain_Master.Instance.blocksDebugInfo.Count == 0) return;

      var info = Terrain_Master.Instance.blocksDebugInfo[Terrain_Master.Instance.blocksDebugInfo.Count - 1];
      if (updateSpawned)
      {
        // Spent weight is the starting budget minus what is left. For example, InterWeight 70 with
        // 25 remaining gives 45. Treasure tracks only Chest; Gold is not recorded.
        info.InterWeightSpawned = info.InterWeight - elementsWeights[SpawnPointType.Interactable];
        info.TrapWeightSpawned = info.TrapWeight - elementsWeights[SpawnPointType.Trap];
        info.TreasureWeightSpawned = info.TreasureWeight - elementsWeights[SpawnPointType.Chest];
      }
      else
      {
        info.InterWeight = elementsWeights[SpawnPointType.Interactable];
        info.TrapWeight = elementsWeights[SpawnPointType.Trap];
        info.TreasureWeight = elementsWeights[SpawnPointType.Chest];
      }
    }

    private void FillElementWeights(Vector3 blockPosition)
    {
      // A new dictionary on every connect means a reused block never carries leftover budgets into
      // its next placement.
      elementsWeights = new Dictionary<SpawnPointType, int>
      {
        {SpawnPointType.Chest, GetBlockWeight(SpawnPointType.Chest, blockPosition)},
        {SpawnPointType.Gold, GetBlockWeight(SpawnPointType.Gold, blockPosition)},
        {SpawnPointType.Interactable, GetBlockWeight(SpawnPointType.Interactable, blockPosition)},
        {SpawnPointType.Trap, GetBlockWeight(SpawnPointType.Trap, blockPosition)},
        {SpawnPointType.Combined, int.MaxValue}
      };
    }

    private int GetBlockWeight(SpawnPointType spawnPointType, Vector3 blockPosition)
    {
      var weightSettings = Settings.spawnSettings.Weight;
      // This is integer division of the truncated x position, which gives the number of completed
      // difficulty steps. For example, x 250 with DiffIncreaseDistance 100 gives 2, so a trap
      // increment of 5 yields 40 + 10 = 50. DiffIncreaseDistance must be non-zero.
      var distanceMul = (int)blockPosition.x / Settings.difficultySettings.DiffIncreaseDistance;
      const int initialWeight = 40;

      switch (spawnPointType)
      {
        case SpawnPointType.Trap:
          return initialWeight + weightSettings.trapWeightIncByDistance * distanceMul;
        case SpawnPointType.Gold:
          // Gold and Chest both grow by the treasure increment, so at any position they start with
          // equal budgets.
          return initialWeight + weightSettings.treasureWeightIncByDistance * distanceMul;
        case SpawnPointType.Interactable:
          return initialWeight + weightSettings.interactableWeightIncByDistance * distanceMul;
        case SpawnPointType.Chest:
          return initialWeight + weightSettings.treasureWeightIncByDistance * distanceMul;
      }

      // Combined, or any other type, falls back to the base weight. FillElementWeights gives
      // Combined int.MaxValue instead of asking for it.
      return initialWeight;
    }

    #endregion
  }
}
