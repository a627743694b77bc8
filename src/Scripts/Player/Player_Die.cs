/*
 * Reacts to the player master's die and death-effect events. The first die event marks the player
 * dead and reports a failed level to the level manager. The death effect plays a random sound and
 * starts the particles. Three seconds later it asks the game manager to try a resurrection and
 * then stops the particles. Player_Input reads the public dead flag and stops processing input
 * while it is set.
 */
using UnityEngine;
using System.Collections;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Die : MonoBehaviour
    {
        [SerializeField]
        protected AudioClip[] sounds;
        public bool playerIsDead = false;

        [SerializeField]
        protected ParticleSystem dieParticle;

        #region Events

        private void OnEnable()
        {
            CheckAsserts();

            MasterSingleton<Player_Master>.Instance.EventDie += Die;
            MasterSingleton<Player_Master>.Instance.EventShowDeathEffect += ShowDeathEffect;
        }

        private void OnDisable()
        {
            // Unsubscribing is skipped when no master instance is available.
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventDie -= Die;
            MasterSingleton<Player_Master>.Instance.EventShowDeathEffect -= ShowDeathEffect;
        }

        private void CheckAsserts()
        {
        }
        #endregion Events

        private void Die()
        {
            // Repeated die events are ignored, so the level-failed event fires only once while the
            // flag stays true.
            if(playerIsDead)
                return;

            playerIsDead = true;
            MasterSingleton<LevelManager_Master>.Instance.CallEventLevelFailed();
        }

        private void ShowDeathEffect()
        {
            PlaySound();
            dieParticle.Play();
            StartCoroutine(ShowRessurectionDialog());
        }
        private IEnumerator ShowRessurectionDialog()
        {
            // WaitForSeconds runs on scaled time, so a changed Time.timeScale (for example the
            // debug scale in Player_Input) stretches or shortens this delay.
            yield return new WaitForSeconds(3f);
            MasterSingleton<GameManager_Master>.Instance.CallEventTryResurrectPlayer();
            dieParticle.Stop();
        }

        private void PlaySound()
        {
            SoundManager.Instance.PlaySingleRandom(sounds);
        }
    }
}
