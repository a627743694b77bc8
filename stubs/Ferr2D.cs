// Stand-in for Ferr2D terrain: the path and terrain components keep the values the game reads and writes;
// Build makes no mesh.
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

    /// <summary>
    /// Build does nothing in this stub, while Ferr2D's Build regenerates the terrain mesh.
    /// </summary>
    public void Build(bool fullBuild = true) { }
}
