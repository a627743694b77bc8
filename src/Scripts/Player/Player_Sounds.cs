/*
 * Plays the player's step and landing clips in response to Player_Master events. Step clips play
 * in order, cycling round, and landing clips are picked at random.
 */
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// This class manages player's sounds
    /// </summary>
    [DisallowMultipleComponent]
    public class Player_Sounds : MonoBehaviour
    {
        // COMPONENT REFERENCES
        private Player_Controller playerController;

        // SERIALIZED FIELDS
        [SerializeField]
        protected AudioClip[] stepSounds;

        [SerializeField]
        protected AudioClip[] landingSounds;

        // PRIVATE VARIABLES AND PROPERTIES
        private int stepIndex;

        private void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventPlayStepsSound += PlayStepsSound;
            MasterSingleton<Player_Master>.Instance.EventPlayLandingSound += PlayLandingSound;
        }

        private void OnDisable()
        {
            // Skips unsubscribing once the player singleton is gone.
            if (MasterSingleton<Player_Master>.Instance == null)
                return;

            MasterSingleton<Player_Master>.Instance.EventPlayStepsSound -= PlayStepsSound;
            MasterSingleton<Player_Master>.Instance.EventPlayLandingSound -= PlayLandingSound;
        }

        private void Start()
        {
            SetInitialReferences();
        }

        private void SetInitialReferences()
        {
            playerController = GetComponent<Player_Controller>();
        }

        /// <summary>
        /// Plays steps sound
        /// </summary>
        private void PlayStepsSound()
        {
            // Steps are silent while the player is jumping or stopped.
            if (!playerController.playerInJump && !playerController.stopped)
            {
                Singleton<SoundManager>.Instance.PlaySingle(stepSounds[stepIndex], -90);
                // Advances through the clips and wraps back to 0, so with 4 clips the order runs 0
                // to 3 and then starts at 0 again.
                stepIndex++;
                if (stepIndex == stepSounds.Length)
                    stepIndex = 0;
            }
        }

        /// <summary>
        /// Plays landing sound
        /// </summary>
        private void PlayLandingSound()
        {
            // Integer Range excludes the upper bound, and negative results are clamped to 0, so
            // clip 0 is favoured. With 3 clips the draw runs from -2 to 2 and picks clip 0 three
            // times in five.
            int index = UnityEngine.Random.Range(-2, landingSounds.Length);
            if (index < 0) index = 0;

            Singleton<SoundManager>.Instance.PlaySingle(
                landingSounds[index], 
                -70
            );
        }
    }
}
