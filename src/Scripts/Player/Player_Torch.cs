/*
 * Keeps the torch particle system on the player's fire anchor and bends its flame against the
 * player's motion each frame.
 */
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Torch : MonoBehaviour
    {
        public ParticleSystem torch;
        public Transform fireAnchor;

        // PRIVATE VARIABLES AND PROPERTIES
        private Vector3 zOffset = new Vector3(0, 0, -0.02f);

        // COMPONENT REFERENCES
        private Player_Controller playerController;
        private Transform torchTransform;


        private void Start()
        {
            CheckAsserts();
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            playerController = GetComponent<Player_Controller>();
            torchTransform = torch.transform;
            // The torch is reparented under the player object, and its position is then set
            // directly in every Update.
            torchTransform.parent = MasterSingleton<Player_Master>.Instance.transform;
        }

        private void CheckAsserts()
        {
        }

        private void Update()
        {
            torchTransform.position = fireAnchor.position + zOffset;
            // Velocity is divided by 15 and negated, so an x velocity of 6 gives -0.4 and the
            // flame trails opposite to the movement.
            float horizontalStrike = -playerController.velocity.x / 15f;
            float verticalStrike = -playerController.velocity.y / 15f;
            var velocityModule = torch.velocityOverLifetime;
            velocityModule.x = horizontalStrike;
            velocityModule.y = verticalStrike;
            var forceModule = torch.forceOverLifetime;
            forceModule.x = horizontalStrike;
            // With no vertical motion, the upward force falls back to 1.3 so the flame keeps a
            // positive y push.
            forceModule.y = verticalStrike == 0 ? 1.3f : verticalStrike;
        }
    }
}
