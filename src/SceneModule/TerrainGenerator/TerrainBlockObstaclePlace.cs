/*
 * A component whose OnEnable and OnDisable handlers have empty bodies.
 */
using UnityEngine;

namespace MelteVan
{
  public class TerrainBlockObstaclePlace : MonoBehaviour
  {
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
  }
}
