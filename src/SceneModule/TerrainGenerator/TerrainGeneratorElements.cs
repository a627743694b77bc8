/*
 * Plain data used by the terrain generator: a per-block debug record and a serializable slot
 * describing one spawnable block prefab.
 */
using System;
using UnityEngine;

namespace MelteVan
{
  public class BlockDebugInfo
  {
    public float spawnPositionX;
    public string BlockName;

    public int TrapWeight;
    public int TrapWeightSpawned;
    public int InterWeight;
    public int InterWeightSpawned;
    public int TreasureWeight;
    public int TreasureWeightSpawned;
  }

  [Serializable]
  public class TerrainBlockSlot
  {
    public TerrainBlock_Master terrainBlockMaster;
    /// <summary>
    /// A percentage that Terrain_Generator.CanSpawnBlock tests with Random.Range(0, 101) &lt;
    /// spawnChance. A value of 0 never passes, and values above 100 always pass.
    /// </summary>
    public int spawnChance;
    /// <summary>
    /// Compared with the x position of the hook the block would connect to.
    /// </summary>
    public int minSpawnDistance;
  }
}
