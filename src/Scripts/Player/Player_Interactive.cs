/*
 * Mirrors the master's begin and stop interact events onto the Knight interact boolean of the
 * first Animator found on this object or its children, setting it true and false respectively.
 */
using UnityEngine;

namespace MelteVan 
{

    [DisallowMultipleComponent]
    public class Player_Interactive : MonoBehaviour 
    {
        private Animator animator;

        #region Events
        private void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<Player_Master>.Instance.EventBeginInteract += BeginInteractive;
            MasterSingleton<Player_Master>.Instance.EventStopInteract += StopInteractive;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventBeginInteract -= BeginInteractive;
            MasterSingleton<Player_Master>.Instance.EventStopInteract -= StopInteractive;
        }
        #endregion Events

        private void SetInitialReferences()
        {
            // The animator is fetched before the handlers are subscribed, because both handlers
            // use it.
            animator = GetComponentInChildren<Animator>();
        }

        private void BeginInteractive()
        {
            animator.SetBool(AnimConstants.Knight.Interact, true);
        }

        private void StopInteractive()
        {
            animator.SetBool(AnimConstants.Knight.Interact, false);
        }
	}
}
