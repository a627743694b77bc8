/*
 * When a Player-tagged collider enters, moves the block's right hook onto the assigned fork hook,
 * then tells the Terrain_Master singleton, so RightHook already returns the new position during
 * that call.
 */
using UnityEngine;

namespace MelteVan
{
    public class ForkTrigger : MonoBehaviour
    {
        private TerrainBlock_Master terrainBlockMaster;

        [SerializeField] protected ForkHook forkHook;

        void Start()
        {
            terrainBlockMaster = GetComponentInParent<TerrainBlock_Master>();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player")) return;
            terrainBlockMaster.CallEventChangeRightHookPosition(forkHook.transform.position);
            MasterSingleton<Terrain_Master>.Instance.CallEventRightHookPositionChanged(terrainBlockMaster);
        }
    }
}
