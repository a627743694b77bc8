/*
 * Singleton hub for the terrain. It owns the shared list of per-block debug records and exposes
 * the generator's lastBlockIndex statically. It relays right-hook changes to subscribers such as
 * Terrain_Generator, and it deactivates its own GameObject in Start when the episode index is 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan
{
  public class Terrain_Master : MasterSingleton<Terrain_Master>
  {
    public List<BlockDebugInfo> blocksDebugInfo;
    public static int LastBlockIndex => Instance.terrainGenerator.lastBlockIndex;
    public event Action<TerrainBlock_Master> EventRightHookPositionChanged;

    private Terrain_Generator terrainGenerator;

    #region Main

    protected override void Awake()
    {
      base.Awake();

      terrainGenerator = GetComponent<Terrain_Generator>();
      // The list is created in Awake, so it exists before the generator's Start adds the first
      // record.
      blocksDebugInfo = new List<BlockDebugInfo>();
    }

    private void Start()
    {
      if (GameState.currentEpisodeIndex == 0)
        gameObject.SetActive(false);
    }

    public void CallEventRightHookPositionChanged(TerrainBlock_Master terrainBlockMaster)
    {
      EventRightHookPositionChanged?.Invoke(terrainBlockMaster);
    }

    #endregion
  }
}
