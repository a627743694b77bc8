/*
 * Streams terrain blocks around a tracked transform. Each LateUpdate it appends up to two blocks
 * on the right until the rightmost hook is 90 units ahead. It then deactivates blocks lying wholly
 * outside a window from 60 units behind to 90 units ahead. Block choice goes through
 * GetNextRandomBlock: a due recipe block first, then a crossing block when enough keys are held
 * and spacing allows, otherwise a random slot that prefers blocks never placed and then the
 * least-used ones. Instances come from a pool keyed by prefab, prewarmed in Awake and grown by
 * Instantiate. Each placed block gets a debug record in Terrain_Master's shared list, which
 * TerrainBlock_Spawn fills in and the debug panel reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
  [RequireComponent(typeof(Terrain_Master))]
  public class Terrain_Generator : MonoBehaviour
  {
    [SerializeField] protected Transform terrainParent;
    [SerializeField] protected Transform trackObject;
    [SerializeField] protected TerrainBlocksByLevel[] terrainBlocksByLevel;
    [SerializeField] protected TerrainBlock_Master[] recipeBlocks;
    [SerializeField] protected TerrainBlock_Master[] crossingBlocks;

    private float weightSum;
    /// <summary>
    /// The window spans these distances around trackObject.x: new blocks are added up to +90, and
    /// ClipInstances removes blocks past -60 or +90.
    /// </summary>
    private const float generateDistanceRight = 90;
    private const float generateDistanceLeft = 60;
    /// <summary>
    /// Block index at which the last crossing block was chosen. It stays 0 until the first
    /// crossing.
    /// </summary>
    private int lastCrossingBlockIndex;
    /// <summary>
    /// Levels are 1-based, so currentLevelIndex 1 reads element 0. The same offset is used for
    /// recipeBlocks and crossingBlocks.
    /// </summary>
    private TerrainBlockSlot[] terrainBlocks => terrainBlocksByLevel[GameState.currentLevelIndex - 1].terrainBlocks;
    private readonly List<TerrainBlock_Master> activeInstances = new List<TerrainBlock_Master>();
    /// <summary>
    /// The key is the prefab. The value holds every instance made from it, active or not. An
    /// instance counts as free when its GameObject is inactive.
    /// </summary>
    private readonly Dictionary<TerrainBlock_Master, List<TerrainBlock_Master>> terrainPool = new Dictionary<TerrainBlock_Master, List<TerrainBlock_Master>>();

    /// <summary>
    /// Counts right-side placements starting from -1, so the first block placed on the right gets
    /// index 0. Left placements leave it unchanged.
    /// </summary>
    public int lastBlockIndex { get; private set; }



    private Inventory_Items inventoryItems;
    private int crossingKeyItemID;
    private int keyCountToUnlock;
    private DebugTerrainInfoRefs debugTerrainInfoRefs;

    private List<int> spawnedRecipesIDs;
    /// <summary>
    /// Number of placements per blockNumber. GetRandomBlock and GetLowUsedBlocks also read it to
    /// steer block choice.
    /// </summary>
    private Dictionary<string, int> blockSpawnStatistics = new Dictionary<string, int>();

    #region Init

    private void Awake()
    {
      // Unity runs Awake even when the component itself is disabled, so this skips setup in that
      // case.
      if (!enabled)
        return;

      spawnedRecipesIDs = new List<int>();

      lastBlockIndex = -1;
      weightSum = GetWeightSum();
      ResetSpawnChance();

      // Prewarms one inactive instance per slot and for the level's recipe block. Statistics are
      // still empty here, so the pool-growth warning stays silent.
      foreach (var blockSlot in terrainBlocks)
      {
        GetFreePrefabInstance(blockSlot.terrainBlockMaster);
      }

      var recipeBlock = recipeBlocks[GameState.currentLevelIndex - 1];
      GetFreePrefabInstance(recipeBlock);
    }

    private void OnEnable()
    {
      MasterSingleton<Terrain_Master>.Instance.EventRightHookPositionChanged += ReconnectRightBlocks;

      MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults += LogBlockSpawnStatistics;
    }

    private void OnDisable()
    {
      MasterSingleton<Terrain_Master>.Instance.EventRightHookPositionChanged -= ReconnectRightBlocks;

      if (MasterSingleton<LevelManager_Master>.Instance != null)
        MasterSingleton<LevelManager_Master>.Instance.EventShowLevelResults -= LogBlockSpawnStatistics;
    }

    private void Start()
    {
      SetInitialReferences();
      CheckAsserts();

      // GetLeftmost starts from the origin, so with no active blocks the first block connects at
      // the origin on the left. lastBlockIndex stays -1, so the first right block becomes index 0.
      AddLeftInstances();
      // Calling LateUpdate directly fills the right side in the same frame as the first block.
      LateUpdate();
    }

    private void LateUpdate()
    {
      // Blocks are added before clipping, so a block just placed up to +90 is never clipped in the
      // same frame.
      AddRightInstances();
      ClipInstances();

      UpdateDebugInfo();
    }

    private void SetInitialReferences()
    {
      inventoryItems = Inventory_Master.Instance.GetComponent<Inventory_Items>();
      crossingKeyItemID = ItemsDatabase.GetKeyItemID(GameState.RealLevelIndex);
      // RealLevelIndex is treated as 1-based, like currentLevelIndex.
      keyCountToUnlock = Settings.gameSettings.levelUnlockKeysCount[GameState.RealLevelIndex - 1];

      debugTerrainInfoRefs = SceneReferences.GetReference<DebugTerrainInfoRefs>();
    }

    private void CheckAsserts()
    {

    }

    #endregion

    private void UpdateDebugInfo()
    {
      if (debugTerrainInfoRefs == null) return;

      // The panel is hidden whenever settings are missing or the debug flag is off, and it is
      // shown again as soon as the flag turns on.
      if (Settings.gameSettings == null || !Settings.gameSettings.showDebugTerrainInfo)
      {
        if (debugTerrainInfoRefs.gameObject.activeSelf)
          debugTerrainInfoRefs.gameObject.SetActive(false);

        return;
      }

      if (!debugTerrainInfoRefs.gameObject.activeSelf)
        debugTerrainInfoRefs.gameObject.SetActive(true);

      // Uses the last record in list order whose spawn x lies left of the player.
      var info = GetBlockInfoUnderPlayer();

      debugTerrainInfoRefs.terrainNameText.text = $"Current Block Name: <b>{info.BlockName}</b> on {info.spawnPositionX} miles";
      debugTerrainInfoRefs.trapWeightInfoText.text = $"Traps weight spawned/max: <b>{info.TrapWeightSpawned}/{info.TrapWeight}</b>";
      debugTerrainInfoRefs.interWeightInfoText.text = $"Interactables weight spawned/max: <b>{info.InterWeightSpawned}/{info.InterWeight}</b>";
      debugTerrainInfoRefs.topSpawnedBlocksText.text = "Top blocks: " + GetTopSpawnedBlockText();
    }

    private string GetTopSpawnedBlockText()
    {
      var top = 3;
      var fullText = "";
      // Debug records are grouped by name and sorted by group size, largest first, and each count
      // is recomputed over the whole list. For example, counts A 5, B 3, C 3, D 1 give "A [5], B
      // [3], C [3], ". OrderByDescending is stable, so ties keep the order of first appearance.
      var blockNames = MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.GroupBy(item => item.BlockName)
        .OrderByDescending(g => g.Count())
        .Select(g => g.Key);

      foreach (string blockName in blockNames)
      {
        fullText += $"{blockName} [{MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.Count(item => item.BlockName == blockName)}], ";
        top--;

        if (top == 0)
          break;
      }

      return fullText;
    }

    private void LogBlockSpawnStatistics()
    {
      if (Settings.gameSettings == null || !Settings.gameSettings.showDebugTerrainInfo)
        return;

      Debug.Log("-------------------------Block Spawn Statictics--------------------------------------");

      var blockNames = MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.GroupBy(item => item.BlockName)
        .OrderByDescending(g => g.Count())
        .Select(g => g.Key);

      foreach (string blockName in blockNames)
      {
        Debug.Log($"{blockName} [{MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.Count(item => item.BlockName == blockName)}]");
      }

      Debug.Log("-------------------------------------------------------------------------------------");
    }

    /// <summary>
    /// aTo is the hook the block connects to, not the block's own position, so spawnPositionX is
    /// that hook's x.
    /// </summary>
    private void CreateBlockDebugInfo(Vector3 aTo, string blockName)
    {
      var info = new BlockDebugInfo
      {
        spawnPositionX = aTo.x,
        BlockName = blockName
      };

      MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.Add(info);
    }

    private BlockDebugInfo GetBlockInfoUnderPlayer()
    {
      var playerPositionX = Player_Master.Instance.transform.position.x;

      return MasterSingleton<Terrain_Master>.Instance.blocksDebugInfo.LastOrDefault(info => info.spawnPositionX < playerPositionX);
    }

    private void ResetSpawnChance()
    {
      // These shared GameState chances are reset whenever a generator wakes, so values from an
      // earlier level do not carry over.
      GameState.currentItemSpawnChance = Settings.spawnSettings.HerbsSpawnSettings.initialSpawnChance;
      GameState.chestSpawnChance = Settings.spawnSettings.TreasureSpawnSettings.initialChestSpawnChance;
      GameState.goldSpawnChance = Settings.spawnSettings.TreasureSpawnSettings.initialGoldSpawnChance;
    }

    #region Control terrain instances

    private void AddLeftInstances()
    {
      var leftmost = GetLeftmost();

      AddNewChunk(leftmost, Side.Left);
    }

    private void AddRightInstances()
    {
      // At most two blocks are added per frame. For example, with the track at x 100 the target is
      // 190; if the rightmost hook is at 120 and blocks are 30 wide, two blocks go in this frame
      // and one in the next.
      const int maxSpawnBlockCount = 2;
      var spawnedInThisUpdate = maxSpawnBlockCount;
      var rightmost = GetRightmost();
      var spawnPoint = trackObject.position.x + generateDistanceRight;

      while (rightmost.x < spawnPoint)
      {
        if (spawnedInThisUpdate == 0)
          break;

        AddNewChunk(rightmost, Side.Right);

        rightmost = GetRightmost();
        spawnedInThisUpdate--;
      }
    }

    private Vector3 GetLeftmost()
    {
      // The search starts at the origin, so the result is never right of x 0, and with no active
      // blocks it is the origin itself.
      var currentLeftMost = Vector3.zero;

      foreach (var instance in activeInstances)
      {
        if (instance.LeftHook.x < currentLeftMost.x)
        {
          currentLeftMost = instance.LeftHook;
        }
      }

      return currentLeftMost;
    }

    private Vector3 GetRightmost()
    {
      // Likewise, the result is never left of x 0.
      var currentRightMost = Vector3.zero;

      foreach (var instance in activeInstances)
      {
        if (instance.RightHook.x > currentRightMost.x)
        {
          currentRightMost = instance.RightHook;
        }
      }

      return currentRightMost;
    }

    private void ClipInstances()
    {
      var clipPointLeft = trackObject.position.x - generateDistanceLeft;
      var clipPointRight = trackObject.position.x + generateDistanceRight;

      // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
      for (var i = activeInstances.Count - 1; i >= 0; i--)
      {
        if (activeInstances[i].RightHook.x < clipPointLeft || activeInstances[i].LeftHook.x > clipPointRight)
        {
          // Elements are told to deactivate while the block is still active. The inactive block
          // then counts as free in the pool.
          activeInstances[i].CallEventDeactivateElements();
          activeInstances[i].gameObject.SetActive(false);
          activeInstances.RemoveAt(i);
        }
      }
    }

    #endregion

    #region Instance controls

    private void AddNewChunk(Vector3 aTo, Side aSide)
    {
      // The index is raised before choosing, so IsNeedSpawnCrossingBlock sees the index of the
      // block being placed.
      if (aSide == Side.Right) lastBlockIndex++;

      var terrainBlockMaster = GetNextRandomBlock(aTo);
      var activeBlock = GetFreePrefabInstance(terrainBlockMaster);
      UpdateBlockStatistics(activeBlock);
      // The debug record must exist before CallEventConnected, because TerrainBlock_Spawn writes
      // into the last record from that event.
      CreateBlockDebugInfo(aTo, terrainBlockMaster.gameObject.name);

      activeBlock.gameObject.SetActive(true);

      // The block is positioned at the hook first, its elements are activated next, and only then
      // is EventConnected raised, which triggers element spawning.
      activeBlock.CallEventConnectTo(aTo, aSide);
      activeBlock.CallEventActivateElements();
      activeBlock.CallEventConnected(aTo);

      activeInstances.Add(activeBlock);
      UpdateLastBlockZPosition();

      // The first right-side block, index 0, sets the starting character positions at its hook.
      if (lastBlockIndex == 0)
        MasterSingleton<LevelManager_Master>.Instance.CallEventInitCharacterPositions(aTo);
    }

    private void UpdateBlockStatistics(TerrainBlock_Master block)
    {
      if (!blockSpawnStatistics.ContainsKey(block.blockNumber))
      {
        blockSpawnStatistics.Add(block.blockNumber, 0);
      }

      blockSpawnStatistics[block.blockNumber]++;
    }

    private TerrainBlock_Master GetNextRandomBlock(Vector3 blockPosition)
    {
      // Priority is recipe block, then crossing block, then a random block.
      if (IsNeedSpawnRecipeBlock(blockPosition))
      {
        return recipeBlocks[GameState.currentLevelIndex - 1];
      }

      if (IsNeedSpawnCrossingBlock())
      {
        lastCrossingBlockIndex = lastBlockIndex;
        return crossingBlocks[GameState.currentLevelIndex - 1];
      }

      return GetRandomBlock(blockPosition);
    }

    private TerrainBlock_Master GetRandomBlock(Vector3 blockPosition)
    {
      // First pass: among slots allowed at this x, pick uniformly from those whose blockNumber has
      // never been placed.
      var spawnBlocks = terrainBlocks.Where(b => b.minSpawnDistance <= blockPosition.x && !blockSpawnStatistics.ContainsKey(b.terrainBlockMaster.blockNumber)).ToList();

      if (spawnBlocks.Count > 0)
      {
        var indexRandNewBlock = UnityEngine.Random.Range(0, spawnBlocks.Count);
        return spawnBlocks[indexRandNewBlock].terrainBlockMaster;
      }

      // Second pass: each slot makes its own chance roll and must have a free pooled instance and
      // be among the three least-used blocks.
      spawnBlocks = terrainBlocks.Where(b => b.minSpawnDistance <= blockPosition.x && CanSpawnBlock(b, blockPosition.x)).ToList();

      if (spawnBlocks.Count == 0)
      {
        // Last resort: any slot allowed by distance, ignoring chance, pool state and usage.
        spawnBlocks = terrainBlocks.Where(b => b.minSpawnDistance <= blockPosition.x).ToList();
      }

      if (spawnBlocks.Count == 0)
      {
        Debug.LogError("Cant' find next terrain block!");
        return null;
      }

      var indexRand = UnityEngine.Random.Range(0, spawnBlocks.Count);
      return spawnBlocks[indexRand].terrainBlockMaster;
    }

    private bool CanSpawnBlock(TerrainBlockSlot blockSlot, float blockPositionX)
    {
      // Random.Range with int arguments excludes the upper bound, so the roll is 0 to 100.
      var isChance = UnityEngine.Random.Range(0, 101) < blockSlot.spawnChance;
      var hasFreeInstance = false;

      if (terrainPool.TryGetValue(blockSlot.terrainBlockMaster, out var value))
      {
        hasFreeInstance = value.Any(b => !b.gameObject.activeInHierarchy);
      }

      // With counts A 4, B 1, C 2, D 2, the least-used set is B, C, D, so a roll for A fails here.
      var isLeastBlock = GetLowUsedBlocks().Contains(blockSlot.terrainBlockMaster.blockNumber);

      return isChance && hasFreeInstance && isLeastBlock;
    }

    private List<string> GetLowUsedBlocks()
    {
      // OrderBy is stable, so ties keep the dictionary's enumeration order, and only the first
      // three keys are returned.
      return blockSpawnStatistics.OrderBy(entry => entry.Value).Select(entry => entry.Key).Take(3).ToList();
    }

    private void UpdateLastBlockZPosition()
    {
      if (activeInstances.Count < 2)
        return;

      var lastBlockTransform = activeInstances[activeInstances.Count - 1].transform;
      var preLastBlockTransform = activeInstances[activeInstances.Count - 2].transform;

      // The new block's z alternates against the block before it: 0 before 0.001, and 0.001 before
      // 0. Consecutive entries in activeInstances therefore never share a z value.
      var zPosition = preLastBlockTransform.localPosition.z == 0 ? 0.001f : 0;

      var position = lastBlockTransform.localPosition;
      position = new Vector3(position.x, position.y, zPosition);
      lastBlockTransform.localPosition = position;
    }

    private TerrainBlock_Master GetFreePrefabInstance(TerrainBlock_Master terrainBlockMaster)
    {
      if (!terrainPool.TryGetValue(terrainBlockMaster, out var freeBlocksList))
      {
        freeBlocksList = new List<TerrainBlock_Master>();
        terrainPool.Add(terrainBlockMaster, freeBlocksList);
      }

      TerrainBlock_Master instance;

      foreach (var freeBlock in freeBlocksList)
      {
        // Returns the first inactive instance; its list already owns it, so nothing is added.
        if (!freeBlock.gameObject.activeSelf)
          return freeBlock;
      }

      // After the first placement, statistics are non-empty, so this warns only when the pool
      // grows during play and not while prewarming.
      if (blockSpawnStatistics.Count > 0)
        Debug.LogWarning("NEW BLOCK SPAWNED!!!!");

      var go = Instantiate(terrainBlockMaster.gameObject, terrainParent);
      instance = go.GetComponent<TerrainBlock_Master>();
      // New instances are handed back inactive, and AddNewChunk activates them after choosing the
      // connection point.
      go.SetActive(false);

      freeBlocksList.Add(instance);

      return instance;
    }

    private bool IsNeedSpawnRecipeBlock(Vector3 blockPosition)
    {
      // Only the last matching recipe in list order is checked. If that one was already spawned or
      // opened, earlier matches are not tried on this call.
      var recipe = Settings.alchemyRecipes.recipes.LastOrDefault(r =>
        r.openOnEpisode == GameState.currentEpisodeIndex && r.openOnLevel == GameState.currentLevelIndex && r.openOnMiles <= blockPosition.x);

      if (recipe == null)
        return false;

      if (spawnedRecipesIDs.Contains(recipe.itemRecipe.itemID))
        return false;

      if (GameState.saveData.openedAlchemyRecipes.Exists(r => r.recipeID == recipe.itemRecipe.itemID))
        return false;

      Debug.Log($"Recipe = {recipe.itemRecipe.item.slug}, GameState.saveData.openedAlchemyRecipes.Count = {GameState.saveData.openedAlchemyRecipes.Count}");

      // Recording the ID limits each recipe to one spawn per generator lifetime, even before the
      // save data marks it opened.
      spawnedRecipesIDs.Add(recipe.itemRecipe.itemID);
      return true;
    }

    private bool IsNeedSpawnCrossingBlock()
    {
      // For example, with minBlockForCrossing 5 and spawnCrossingEveryBlock 10, a crossing can
      // first appear at index 5 and next at index 15, provided enough keys are held each time.
      if (lastBlockIndex < Settings.spawnSettings.minBlockForCrossing)
        return false;

      if (lastCrossingBlockIndex > 0 && lastBlockIndex < (lastCrossingBlockIndex + Settings.spawnSettings.spawnCrossingEveryBlock))
        return false;

      // A crossing needs at least the level's unlock count of its key item in the inventory.
      return inventoryItems.GetItemAmount(crossingKeyItemID) >= keyCountToUnlock;
    }

    #endregion

    #region Calculation

    private float GetWeightSum()
    {
      // Sums spawnChance over the current level's slots, starting from 0.
      return terrainBlocks.Aggregate(0f, (current, slot) => current + slot.spawnChance);
    }

    #endregion

    #region Clipping

    /// <summary>
    /// Re-chains every block listed after the changed one in activeInstances. Each block connects
    /// on the right to its predecessor's right hook, in list order, so a shift propagates down the
    /// chain.
    /// </summary>
    private void ReconnectRightBlocks(TerrainBlock_Master terrainBlockMaster)
    {
      var isFound = false;
      TerrainBlock_Master previousBlockMaster = null;

      foreach (var blockMaster in activeInstances)
      {
        if (isFound)
        {
          blockMaster.CallEventConnectTo(previousBlockMaster.RightHook, Side.Right);
          previousBlockMaster = blockMaster;
        }

        else if (blockMaster == terrainBlockMaster)
        {
          isFound = true;
          previousBlockMaster = blockMaster;
        }
      }
    }

    #endregion

    #region Others

    /// <summary>
    /// One entry per level, serialized for the inspector, and indexed with currentLevelIndex - 1.
    /// </summary>
    [System.Serializable]
    protected class TerrainBlocksByLevel
    {
      public TerrainBlockSlot[] terrainBlocks;
    }

    #endregion
  }
}
