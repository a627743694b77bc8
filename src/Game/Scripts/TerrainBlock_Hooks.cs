/*
 * Positions a terrain block by its left and right hook points. ConnectTo moves the whole block so
 * one of its hooks lands on a given point, and ChangeRightHookPosition moves the right hook
 * itself. Both are driven by events on the block's master and subscribed only while enabled.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(TerrainBlock_Master))]
    public class TerrainBlock_Hooks : MonoBehaviour
    {
        TerrainBlock_Master terrainBlockMaster;
        [SerializeField] protected Transform rightHook;
        [SerializeField] protected Transform leftHook;
        [SerializeField] protected ForkHook[] forkHooks;

        /// <summary>
        /// Falls back to the block's own position when the hook is unassigned.
        /// </summary>
        public Vector3 RightHook => rightHook != null ? rightHook.transform.position : transform.position;

        public Vector3 LeftHook => leftHook != null ? leftHook.transform.position : transform.position;

        void Awake()
        {
            HideRulers();
        }

        void OnEnable()
        {
            SetInitialReferences();

            terrainBlockMaster.EventConnectTo += ConnectTo;
            terrainBlockMaster.EventChangeRightHookPosition += ChangeRightHookPosition;
        }

        void OnDisable()
        {
            terrainBlockMaster.EventConnectTo -= ConnectTo;
            terrainBlockMaster.EventChangeRightHookPosition -= ChangeRightHookPosition;
        }

        void SetInitialReferences()
        {
            terrainBlockMaster = GetComponent<TerrainBlock_Master>();
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(RightHook, 1f);
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(LeftHook, 1f);
        }

        /// <summary>
        /// Children of each hook transform are deactivated at Awake, so anything placed under a
        /// hook is hidden in play.
        /// </summary>
        void HideRulers()
        {
            if (rightHook != null)
                foreach (Transform child in rightHook.transform)
                    child.gameObject.SetActive(false);

            if (leftHook != null)
                foreach (Transform child in leftHook.transform)
                    child.gameObject.SetActive(false);
        }

        /// <summary>
        /// Side.Left aligns this block's right hook with the target and Side.Right aligns its left
        /// hook. For example, a block at (0,0) with its right hook at (10,0) and a target of (50,2)
        /// moves to (40,2). Other Side values leave the block in place.
        /// </summary>
        private void ConnectTo(Vector3 aToHook, Side aToHookSide)
        {
            switch (aToHookSide)
            {
                case Side.Left:
                    transform.position = aToHook + (transform.position - RightHook);
                    break;
                case Side.Right:
                    transform.position = aToHook + (transform.position - LeftHook);
                    break;
            }
        }

        private void ChangeRightHookPosition(Vector3 newPosition)
        {
            rightHook.transform.position = newPosition;
        }
    }
}
