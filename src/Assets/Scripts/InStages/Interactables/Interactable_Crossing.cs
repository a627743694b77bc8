/*
 * Drives a crossing the player activates by holding interaction for timeToActivate seconds. While
 * the crossing is on screen and not yet activated, its symbol glows pulse between transparent and
 * 0.3 alpha. Reaching full progress lights the symbols, plays a sound and consumes the level's
 * required keys. With enough keys it marks itself activated, opens the next level in save data and
 * completes the level. Releasing the input or taking damage breaks the attempt and stops the
 * sound.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_Crossing : MonoBehaviour
    {
        public SpriteRenderer[] symbolGlow;
        [SerializeField] protected AudioClip crossingSound;
        public float timeToActivate = 0.2f;
        
        Interactable_Master interactableMaster;
        AudioSource audioSource;

        bool activated;
        const float inactiveGlowStrength = 0.3f;
        const float glowFadeDuration = 3f;
        bool isVisible;
        Tweener[] glowTweener;
        
        Inventory_Items inventoryItems;
        
        /// <summary>
        /// References are gathered on every enable, which also resets all glow alphas to 0 and
        /// reallocates the tween array.
        /// </summary>
        void OnEnable()
        {
            SetInitialReferences();
            CheckAsserts();
            interactableMaster.EventBeginInteract += ActivateInteractable;
            interactableMaster.EventEndInteract += BreakActivate;
            interactableMaster.EventProgress += ActivateProgress;
            Player_Master.Instance.EventTakeDamage += TakeDamage;
        }

        void OnDisable()
        {
            interactableMaster.EventBeginInteract -= ActivateInteractable;
            interactableMaster.EventEndInteract -= BreakActivate;
            interactableMaster.EventProgress -= ActivateProgress;
            if (Player_Master.Instance != null)
            {
                Player_Master.Instance.EventTakeDamage -= TakeDamage;
            }
        }

        /// <summary>
        /// Restarts the pulse cycle each time the crossing comes on screen, killing any tweens
        /// still running.
        /// </summary>
        void OnBecameVisible()
        {
            isVisible = true;
            foreach (var glow in glowTweener)
            {
                glow.Kill();
            }
            StartGlowSymbol();
        }

        void OnBecameInvisible()
        {
            isVisible = false;
        }

        void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            inventoryItems = Inventory_Master.Instance.GetComponent<Inventory_Items>();
            foreach (var glow in symbolGlow)
            {
                Colors.SetAlpha(glow, 0f);
            }
            glowTweener = new Tweener[symbolGlow.Length];
        }

        void CheckAsserts()
        {
        }

        void ActivateInteractable()
        {
            if (activated)
            {
                return;
            }
            // Stops any earlier attempt's interaction and sound before starting a fresh progress
            // run.
            BreakActivate();
            Player_Master.Instance.CallEventBeginInteract();
            interactableMaster.CallEventBeginProgress(timeToActivate);
        }

        void ActivateProgress(float percent)
        {
            // Progress must pass 99 percent to count as complete.
            if (percent <= 99)
            {
                return;
            }
            interactableMaster.CallEventInteractCompleted();
            Activate();
        }

        /// <summary>
        /// Each symbol's direction is chosen from its current alpha: starting at 0 it fades to 0.3,
        /// and on the next cycle, now above 0, it fades back to 0. The last tween's completion
        /// restarts the cycle, which stops once the crossing is invisible or activated.
        /// </summary>
        void StartGlowSymbol()
        {
            if (!isVisible || activated || glowTweener.Length == 0)
            {
                return;
            }
            for (int i = 0; i < symbolGlow.Length; i++)
            {
                var glow = symbolGlow[i];
                glowTweener[i] = glow.color.a == 0
                    ? glow.DOFade(inactiveGlowStrength, glowFadeDuration)
                    : glow.DOFade(0f, glowFadeDuration);
            }
            glowTweener[glowTweener.Length - 1].OnComplete(StartGlowSymbol);
        }

        /// <summary>
        /// The sound and full-brightness animation play before the key check, so they also play
        /// when the player lacks keys. In that case activated stays false and the crossing can be
        /// tried again.
        /// </summary>
        void Activate()
        {
            StartCoroutine(PlaySound(0.15f));
            ActivateAnimation();
            BreakActivate();
            if (!RemoveKeysFromInventory())
            {
                return;
            }
            activated = true;
            UnlockNextLevel();
            LevelManager_Master.Instance.CallEventLevelComplete();
        }

        bool RemoveKeysFromInventory()
        {
            int keyID = ItemsDatabase.GetKeyItemID(GameState.RealLevelIndex);
            int haveKeysCount = inventoryItems.GetItemAmount(keyID);
            // The requirement table is indexed from zero, e.g. RealLevelIndex 3 reads
            // levelUnlockKeysCount[2].
            int requireKeysCount = Settings.gameSettings.levelUnlockKeysCount[GameState.RealLevelIndex - 1];
            if (haveKeysCount >= requireKeysCount)
            {
                Inventory_Master.Instance.CallEventRemoveItem(keyID, requireKeysCount);
                return true;
            }
            return false;
        }

        void UnlockNextLevel()
        {
            // The last level of an episode unlocks nothing here.
            if (GameState.currentLevelIndex == GameState.LevelsPerEpisode)
            {
                return;
            }
            int nextLevelIndex = GameState.RealLevelIndex + 1;
            // Avoids duplicate entries when a crossing is completed again.
            if (!GameState.saveData.openedLevels.Contains(nextLevelIndex))
            {
                GameState.saveData.openedLevels.Add(nextLevelIndex);
            }
        }

        void ActivateAnimation()
        {
            foreach (var glow in glowTweener)
            {
                glow.Kill();
            }
            foreach (var glow in symbolGlow)
            {
                glow.DOFade(1, timeToActivate);
            }
        }

        void BreakActivate()
        {
            Player_Master.Instance.CallEventStopInteract();
            BreakPlaySound();
        }

        void TakeDamage(int amount)
        {
            BreakActivate();
        }

        /// <summary>
        /// The sound starts after the delay; BreakActivate can only stop it once audioSource has
        /// been set.
        /// </summary>
        IEnumerator PlaySound(float delay)
        {
            yield return new WaitForSeconds(delay);
            audioSource = Singleton<SoundManager>.Instance.PlaySingle(crossingSound, -40);
        }

        void BreakPlaySound()
        {
            if (audioSource == null)
            {
                return;
            }
            Singleton<SoundManager>.Instance.StopPlay(audioSource);
            audioSource = null;
        }
    }
}
