/*
 * Turns player contact into begin and end interact events on Interactable_Master. Solid collisions
 * count only when the player's controller reports a hit above, and triggers only when it reports
 * ground below. In both cases the player must not be almost dead or stunned. While
 * InputManager.Stop() is true the interaction begins once; when it turns false or the player
 * leaves, an end event is raised. Interactable_Master's end event flows back here to clear the
 * player's search or interact flags, and its disable event blocks further starts until re-enabled.
 */
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_Collision : MonoBehaviour
    {
        Interactable_Master interactableMaster;
        bool interactStarted;
        Player_Controller playerController;
        Controller2D controller2D;
        Interactable_Chest interactableChest;
        Interactable_Obelisk interactableObelisk;
        /// <summary>
        /// Reset on every enable, so a disabled interaction comes back on reuse.
        /// </summary>
        bool interactDisabled;

        void Awake()
        {
            SetInitialReferences();
        }

        void OnEnable()
        {
            interactDisabled = false;
            interactableMaster.EventEndInteract += EndInteract;
            interactableMaster.EventDisableInteract += DisableCollisions;
        }

        void OnDisable()
        {
            interactableMaster.EventEndInteract -= EndInteract;
            interactableMaster.EventDisableInteract -= DisableCollisions;
        }

        void DisableCollisions()
        {
            interactDisabled = true;
        }

        void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            interactableChest = GetComponent<Interactable_Chest>();
            interactableObelisk = GetComponent<Interactable_Obelisk>();
            // Requires Player_Master.Instance to exist before this Awake runs.
            playerController = Player_Master.Instance.GetComponent<Player_Controller>();
            controller2D = Player_Master.Instance.GetComponent<Controller2D>();
        }

        void OnCollisionStay2D(Collision2D collision)
        {
            if (interactDisabled)
            {
                return;
            }
            if (!collision.gameObject.CompareTag(Player_Master.Instance.gameObject.tag))
            {
                return;
            }
            // Collision contact only counts when the controller reports a collision above, in
            // contrast to the trigger path below.
            if (Player_Master.Instance.AlmostDead || playerController.stunned || !controller2D.collisions.above)
            {
                return;
            }
            if (InputManager.Stop())
            {
                BeginInteract();
                return;
            }
            // Releasing the input while still touching ends the interaction. Interactable_Master's
            // end event then clears interactStarted through EndInteract.
            if (interactStarted)
            {
                interactableMaster.CallEventEndInteract();
            }
        }

        void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.CompareTag(Player_Master.Instance.gameObject.tag) && interactStarted)
            {
                interactableMaster.CallEventEndInteract();
            }
        }

        void OnTriggerStay2D(Collider2D other)
        {
            if (interactDisabled)
            {
                return;
            }
            if (!other.gameObject.CompareTag(Player_Master.Instance.gameObject.tag))
            {
                return;
            }
            // Trigger contact only counts when the player is grounded.
            if (Player_Master.Instance.AlmostDead || playerController.stunned || !controller2D.collisions.below)
            {
                return;
            }
            if (InputManager.Stop())
            {
                BeginInteract();
                return;
            }
            if (interactStarted)
            {
                interactableMaster.CallEventEndInteract();
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag(Player_Master.Instance.gameObject.tag) && interactStarted)
            {
                interactableMaster.CallEventEndInteract();
            }
        }

        /// <summary>
        /// Idempotent: repeated Stay calls while the input is held start the interaction only once,
        /// and nothing starts after game over.
        /// </summary>
        void BeginInteract()
        {
            if (interactStarted)
            {
                return;
            }
            if (GameManager_Master.Instance.gameOver)
            {
                return;
            }
            // Chests set the search animation flag; obelisks set the interact flag only while not
            // yet activated, and other interactables set neither.
            if (interactableChest)
            {
                playerController.search = true;
            }
            else if (interactableObelisk != null && !interactableObelisk.activated)
            {
                playerController.interact = true;
            }
            interactStarted = true;
            interactableMaster.CallEventBeginInteract();
        }

        /// <summary>
        /// Runs through Interactable_Master's end event, so it also fires when other components
        /// such as the chest end the interaction.
        /// </summary>
        void EndInteract()
        {
            if (!interactStarted)
            {
                return;
            }
            playerController.interact = false;
            playerController.search = false;
            interactStarted = false;
        }
    }
}
