// Stand-in for Ferr2D terrain: the path and terrain components keep the values the game reads and writes;
// Build only records that the terrain was rebuilt (no mesh is made).
using System.Collections.Generic;
using UnityEngine;

public class Ferr2DT_Material : ScriptableObject { }

public class Ferr2D_Path : MonoBehaviour
{
    public List<Vector2> pathVerts = new List<Vector2>();
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
    [SerializeField] Ferr2DT_Material terrainMaterial;

    public Ferr2DT_Material TerrainMaterial
    {
        get => terrainMaterial;
        set => terrainMaterial = value;
    }

    /// <summary>How many times the terrain was built.</summary>
    public int BuildCount { get; private set; }

    public void Build(bool fullBuild = true) => BuildCount++;
}
