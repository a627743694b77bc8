/*
 * Carries the player on a moving platform by making the player's transform a child of the
 * platform, so the player follows its movement. Entry only sets a flag, and Update parents the
 * player once Controller2D reports this object as the platform below. Leaving restores the
 * previous parent and clears both flags.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Trap_Master))]
    public class Trap_Platform : MonoBehaviour
    {
        // Components references
        private Trap_Master trapMaster;

        // Other references
        private bool playerOnPlatform;

        private bool playerAttached;
        /// <summary>
        /// Recaptured at each attach, so the player goes back to whatever parent it had just before
        /// landing here.
        /// </summary>
        private Transform originPlayerParent;
        private Controller2D playerController2d;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            trapMaster.EventEnterTrap += EnterPlatform;
            trapMaster.EventExitTrap += LeavePlatform;
        }

        private void OnDisable()
        {
            trapMaster.EventEnterTrap -= EnterPlatform;
            trapMaster.EventExitTrap -= LeavePlatform;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
            playerController2d = MasterSingleton<Player_Master>.Instance.GetComponent<Controller2D>();
            originPlayerParent = MasterSingleton<Player_Master>.Instance.transform.parent;
        }

        private void EnterPlatform(GameObject enteredObject)
        {
            if (!enteredObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            playerOnPlatform = true;
        }

        private void LeavePlatform()
        {
            DetachPlayerFromPlatform();
        }

        private void Update()
        {
            // Attaching needs both the trap entry and Controller2D naming this object as the
            // platform below. playerAttached limits it to one SetParent per stay.
            if (playerOnPlatform && playerController2d.collisions.platformBelowGO == gameObject && !playerAttached)
                AttachPlayerToPlatform();
        }

        private void AttachPlayerToPlatform()
        {
            playerAttached = true;
            originPlayerParent = MasterSingleton<Player_Master>.Instance.transform.parent;
            MasterSingleton<Player_Master>.Instance.transform.SetParent(transform);
        }

        private void DetachPlayerFromPlatform()
        {
            // Restores the parent only if the player is still a child of this platform, so a
            // re-parent done elsewhere is not undone.
            if (playerAttached && MasterSingleton<Player_Master>.Instance.transform.parent == transform)
                MasterSingleton<Player_Master>.Instance.transform.SetParent(originPlayerParent);

            playerOnPlatform = false;
            playerAttached = false;
        }
    }
}
