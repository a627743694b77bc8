/*
 * Turns an interactable into a healing stone. While the player interacts with it, it heals the
 * player on a fixed rhythm, shows a glow and moves floating stones to set positions. Interaction
 * start, interaction end and player damage all arrive as events. End and damage both route into
 * StopHealing, which reverses the visuals and cancels the repeating heal coroutine. Each heal tick
 * schedules the next one, so healing continues until isHealing is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_LifeStone : MonoBehaviour
    {
        [SerializeField] protected AudioClip healSound;
        [SerializeField] protected AudioClip loopSound;
        private const float animationDuration = 1;
        private AudioSource audioSource;
        /// <summary>
        /// Indexed in parallel with flyingStonesPositions, so that array needs at least as many
        /// entries as this one.
        /// </summary>
        public GameObject[] flyingStones;
        public Vector3[] flyingStonesPositions;
        public float healRhythm = 1f;
        public int healthPerRhythm = 2;
        public SpriteRenderer glow;
        private Coroutine healCoroutine;
        private Interactable_Master interactableMaster;
        private bool isHealing;
        /// <summary>
        /// Each stone's resting local position, recorded on enable, so the stones can be moved back
        /// when healing stops.
        /// </summary>
        public List<Vector3> originFlyingStonesPositions;

        private void OnEnable()
        {
            CheckAsserts();
            SetInitialReferences();

            interactableMaster.EventBeginInteract += StartHeal;
            interactableMaster.EventEndInteract += StopHealing;
            MasterSingleton<Player_Master>.Instance.EventTakeDamage += TakeDamage;
        }

        private void OnDisable()
        {
            interactableMaster.EventBeginInteract -= StartHeal;
            interactableMaster.EventEndInteract -= StopHealing;

            if (MasterSingleton<Player_Master>.Instance != null)
                MasterSingleton<Player_Master>.Instance.EventTakeDamage -= TakeDamage;
        }

        private void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            // The glow starts fully transparent. DisableStoneAnimation treats alpha 0 as "not
            // currently shown".
            Colors.SetAlpha(glow, 0);

            originFlyingStonesPositions = new List<Vector3>();
            foreach (var flyingStone in flyingStones) originFlyingStonesPositions.Add(flyingStone.transform.localPosition);
        }

        private void CheckAsserts()
        {
        }

        private void StartHeal()
        {
            // Clears any heal loop, sound and animation left from an earlier interaction, so two
            // coroutines never run at once.
            StopHealing();

            isHealing = true;
            EnableStoneAnimation();
            audioSource = Singleton<SoundManager>.Instance.PlayLoop(loopSound, -70f);
            healCoroutine = StartCoroutine(HealPlayer(healRhythm));
        }

        /// <summary>
        /// Each call waits one rhythm and then heals. For example, with healRhythm 1 and
        /// healthPerRhythm 2, the player gains 2 health every second. If healing is still active,
        /// it then starts its own successor.
        /// </summary>
        private IEnumerator HealPlayer(float delay)
        {
            yield return new WaitForSeconds(delay);

            PlaySound();
            PlayParticle();
            // The shake lasts animationDuration minus 0.05, so 0.95 s.
            foreach (var flyingStone in flyingStones) flyingStone.transform.DOShakePosition(animationDuration - 0.05f, 0.1f, 8);
            MasterSingleton<Player_Master>.Instance.CallEventHealthIncrease(healthPerRhythm);

            if (isHealing)
                healCoroutine = StartCoroutine(HealPlayer(healRhythm));
        }

        private void StopHealing()
        {
            isHealing = false;

            DisableStoneAnimation();
            Singleton<SoundManager>.Instance.StopPlay(audioSource);
            if (healCoroutine != null)
                StopCoroutine(healCoroutine);
        }

        private void EnableStoneAnimation()
        {
            glow.DOKill();
            glow.gameObject.SetActive(true);
            glow.DOColor(Colors.GetChangedAlpha(glow.color, 1), animationDuration);
            for (var a = 0; a < flyingStones.Length; a++)
                flyingStones[a].transform.DOLocalMove(flyingStonesPositions[a], animationDuration);
        }

        private void DisableStoneAnimation()
        {
            // The glow is still invisible, so nothing was shown and the stones are already at
            // rest. This also makes repeated stop calls cheap.
            if (glow.color.a == 0) return;

            for (var a = 0; a < flyingStones.Length; a++)
                flyingStones[a].transform.DOLocalMove(originFlyingStonesPositions[a], animationDuration);

            // The glow object is deactivated only after the fade finishes, so the fade stays
            // visible.
            glow.DOColor(Colors.GetChangedAlpha(glow.color, 0), animationDuration).OnComplete(() => { glow.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Any damage to the player interrupts healing, whatever the amount.
        /// </summary>
        private void TakeDamage(int amount)
        {
            StopHealing();
        }

        private void PlaySound()
        {
            Singleton<SoundManager>.Instance.PlaySingle(healSound);
        }

        private void PlayParticle()
        {
            var particles = GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                // Each particle system is stopped before it plays, so the effect restarts on every
                // tick even if the previous burst is still running.
                particle.Stop();
                particle.Play();
            }
        }
    }
}
