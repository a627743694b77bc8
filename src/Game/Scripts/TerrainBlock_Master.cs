/*
 * Central event hub for a terrain block: callers raise connect, connected, hook-change and
 * activation events through the CallEvent methods, and sibling hook, item and activator components
 * react. A raise with no subscribed handler does nothing. Hook positions are read through the
 * cached TerrainBlock_Hooks component.
 */
using System;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(TerrainBlock_Hooks))]
    public class TerrainBlock_Master : MonoBehaviour
    {
        public string blockNumber;
        
        TerrainBlock_Hooks terrainBlockHooks;

        /// <summary>
        /// These properties are valid only after Awake has cached the hooks component.
        /// </summary>
        public Vector3 RightHook => terrainBlockHooks.RightHook;
        public Vector3 LeftHook => terrainBlockHooks.LeftHook;

        void Awake()
        {
            SetInitialReferences();
        }

        void SetInitialReferences()
        {
            terrainBlockHooks = GetComponent<TerrainBlock_Hooks>();
        }

        public event Action<Vector3, Side> EventConnectTo;

        public event Action<Vector3> EventConnected;
        public event Action<Vector3> EventChangeRightHookPosition;

        public event Action EventActivateElements;
        public event Action EventDeactivateElements;
        
        public void CallEventConnectTo(Vector3 toHook, Side toHookSide)
        {
            EventConnectTo?.Invoke(toHook, toHookSide);
        }
        
        /// <summary>
        /// blockPosition is the value TerrainBlock_Items compares against its minimum miles.
        /// </summary>
        public void CallEventConnected(Vector3 blockPosition)
        {
            EventConnected?.Invoke(blockPosition);
        }
        
        public void CallEventChangeRightHookPosition(Vector3 newPosition)
        {
            EventChangeRightHookPosition?.Invoke(newPosition);
        }
        
        public void CallEventActivateElements()
        {
            EventActivateElements?.Invoke();
        }

        public void CallEventDeactivateElements()
        {
            EventDeactivateElements?.Invoke();
        }
    }
}
