/*
 * Implements an obelisk that the player activates by holding an interaction until a progress
 * circle fills. Beginning the interaction starts a sound and asks the master to begin progress for
 * timeToActivate. Progress reports then arrive through EventProgress. When the reported percent
 * passes 99, it fires its linked traps and interactables, plays the activation animation and marks
 * itself activated. Ending the interaction or taking damage cancels the attempt. While the obelisk
 * is on screen and not yet activated, its symbol glows pulse in a self-restarting tween loop.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    [RequireComponent(typeof(Animator))]
    public class Interactable_Obelisk : MonoBehaviour
    {
        [SerializeField] protected AudioClip sound;

        /// <summary>
        /// Each of these receives a begin-interact call when the obelisk activates, which lets one
        /// obelisk chain into other interactables.
        /// </summary>
        public Interactable_Master[] joinedInteractables;

        public Trap_Master[] joinedTraps;

        public Trap_Master[] trapsForDeactivate;

        public float timeToActivate = 1f;

        public SpriteRenderer[] symbolGlow;

        private Interactable_Master interactableMaster;

        private AudioSource audioSource;

        /// <summary>
        /// Set only after Activate finishes, and cleared on every enable by ResetObelisk.
        /// </summary>
        public bool activated;

        private Animator animator;

        private const float inactiveGlowStrength = 0.3f;
        private const float glowFadeDuration = 1.3f;
        private bool isVisible;

        /// <summary>
        /// Holds one tween per symbol glow, at the same index. Its length, fixed in
        /// SetInitialReferences, is what StartGlowSymbol checks.
        /// </summary>
        private Tweener[] glowTweener;

        private void Awake()
        {
            SetInitialReferences();

            CheckAsserts();
        }

        private void OnEnable()
        {
            // Re-enabling returns the obelisk to its inactive state, so it can be activated again.
            ResetObelisk();

            interactableMaster.EventBeginInteract += ActivateInteractable;
            interactableMaster.EventEndInteract += BreakActivate;
            interactableMaster.EventProgress += ActivateProgress;
            MasterSingleton<Player_Master>.Instance.EventTakeDamage += TakeDamage;
        }

        private void OnDisable()
        {
            interactableMaster.EventBeginInteract -= ActivateInteractable;
            interactableMaster.EventEndInteract -= BreakActivate;
            interactableMaster.EventProgress -= ActivateProgress;

            if (MasterSingleton<Player_Master>.Instance != null)
                MasterSingleton<Player_Master>.Instance.EventTakeDamage -= TakeDamage;
        }

        private void OnBecameVisible()
        {
            isVisible = true;
            // Kills any running pulse before restarting it, so becoming visible again does not
            // stack a second loop.
            foreach (var tween in glowTweener)
                tween.Kill();
            StartGlowSymbol();
        }

        private void OnBecameInvisible()
        {
            // Only clears the flag. The running pulse ends at its next completion, when
            // StartGlowSymbol sees isVisible is false.
            isVisible = false;
        }

        private void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            animator = GetComponent<Animator>();

            foreach (var glow in symbolGlow)
                Colors.SetAlpha(glow, 0);

            glowTweener = new Tweener[symbolGlow.Length];
        }

        private void CheckAsserts()
        {
        }

        private void ResetObelisk()
        {
            if (animator != null)
                animator.SetTrigger(AnimConstants.Game.Reset);

            activated = false;
        }

        private void ActivateInteractable()
        {
            if (activated)
                return;

            // Stops any leftover sound and player interaction state before a new attempt starts.
            BreakActivate();

            audioSource = Singleton<SoundManager>.Instance.PlaySingle(sound);

            MasterSingleton<Player_Master>.Instance.CallEventBeginInteract();
            interactableMaster.CallEventBeginProgress(timeToActivate);
        }

        private void ActivateProgress(float percent)
        {
            // Interactable_Progress caps its reports at 100, so in practice this branch fires on
            // the final 100 report.
            if (percent > 99)
            {
                interactableMaster.CallEventInteractCompleted();
                Activate();
            }
        }

        private void ActivateAnimation()
        {
            if (animator != null)
            {
                // Clears a Reset trigger still pending from ResetObelisk, so it cannot override
                // Activate.
                animator.ResetTrigger(AnimConstants.Game.Reset);
                animator.SetTrigger(AnimConstants.Game.Activate);
            }

            foreach (var tween in glowTweener)
                tween.Kill();
            foreach (var glow in symbolGlow)
                glow.DOFade(1f, timeToActivate);
        }

        private void StartGlowSymbol()
        {
            // The loop stops once the obelisk is off screen or activated. The length check guards
            // the last-index access below.
            if (!isVisible || activated || glowTweener.Length == 0) return;

            for (var a = 0; a < symbolGlow.Length; a++)
            {
                var glow = symbolGlow[a];
                // Each glow toggles between 0 and inactiveGlowStrength. A glow at 0 fades up to
                // 0.3 over 1.3 s, and any other value fades down to 0.
                glowTweener[a] = glow.color.a == 0 ? glow.DOFade(inactiveGlowStrength, glowFadeDuration) : glow.DOFade(0f, glowFadeDuration);
            }

            // Only the last tween restarts the cycle, so all glows keep the same rhythm.
            glowTweener[glowTweener.Length - 1].OnComplete(StartGlowSymbol);
        }

        private void Activate()
        {
            Debug.Log("Obelisk Activated");
            foreach (var joinedTrap in joinedTraps) joinedTrap.CallEventRemoteActivateTrap();
            foreach (var trap in trapsForDeactivate) trap.CallEventDeactivateTrap();
            foreach (var joinedInteractable in joinedInteractables) joinedInteractable.CallEventBeginInteract();

            ActivateAnimation();
            // Releases the player's interaction and stops the activation sound once the effects
            // have fired.
            BreakActivate();
            MasterSingleton<LevelManager_Master>.Instance.CallEventObeliskUsed();
            activated = true;
        }

        private void BreakActivate()
        {
            MasterSingleton<Player_Master>.Instance.CallEventStopInteract();
            BreakPlaySound();
        }

        private void TakeDamage(int amount)
        {
            BreakActivate();
        }

        private void BreakPlaySound()
        {
            // Clearing the field after stopping means a second break, from damage and end-interact
            // together, does nothing.
            if (audioSource == null) return;
            Singleton<SoundManager>.Instance.StopPlay(audioSource);
            audioSource = null;
        }
    }
}
