/*
 * Brings the player back when Player_Master raises the resurrect event. A resurrection effect,
 * created once as a hidden child in Awake, is shown for five real-time seconds. Meanwhile a
 * coroutine waits, unpauses the game and waits again. It then briefly blocks jumping, grants
 * damage protection, clears the almost-dead flag and restores a percentage of maximum health.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    public class Player_Resurrect : MonoBehaviour
    {
        // SERIALIZE FIELDS
        [SerializeField]
        protected GameObject ressurectionEffectPrefab;

        // PRIVATE VARIABLES AND PROPERTIES
        private const int protectionDuration = 2;
        private const float resurrectionEffectDuration = 5f;

        /// <summary>
        /// Puts the effect one unit below the player's origin.
        /// </summary>
        private Vector3 ressurectionEffectOffset = new Vector3(0, -1, 0);

        private GameObject ressurectionEffect;

        // COMPONENT REFERENCES
        private Player_Input playerInput;

        private void Awake()
        {
            playerInput = GetComponent<Player_Input>();
            ressurectionEffect = Instantiate(ressurectionEffectPrefab, transform);
            ressurectionEffect.transform.localScale = Vector3.one;
            ressurectionEffect.transform.localPosition = ressurectionEffectOffset;
            ressurectionEffect.SetActive(false);
        }

        private void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventResurrect += HandleResurrect;
        }

        private void OnDisable()
        {
            // Skips unsubscribing when the player singleton is already gone.
            if (MasterSingleton<Player_Master>.Instance == null)
                return;
            MasterSingleton<Player_Master>.Instance.EventResurrect -= HandleResurrect;
        }

        private void HandleResurrect(int healthPercent)
        {
            SpawnResurrectionEffect();
            StartCoroutine(RessurectPlayer(healthPercent));
        }

        private IEnumerator RessurectPlayer(int healthPercent)
        {
            // Real-time waits keep counting while the game is paused, which lets the unpause call
            // be reached.
            yield return new WaitForSecondsRealtime(0.7f);
            MasterSingleton<GameManager_Master>.Instance.CallEventUnPause();
            yield return new WaitForSecondsRealtime(1.6666666f);

            // A 0.3-second jump block with no UI effects, applied just as control returns.
            PlayerBuff jumpCancelBuff = new PlayerBuff(BuffTypes.CanNotJump, 0.3f);
            jumpCancelBuff.showUIEffects = false;
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(jumpCancelBuff);

            AddProtectionToPlayer();
            MasterSingleton<Player_Master>.Instance.AlmostDead = false;

            var playerHealth = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Health>();
            // Integer math truncates: 50 percent of 130 gives 6500/100 = 65, and 33 percent of 10
            // gives 330/100 = 3.
            var healthAmount = healthPercent * playerHealth.maxHealth / 100;
            MasterSingleton<Player_Master>.Instance.CallEventHealthIncrease(healthAmount);
        }

        private void SpawnResurrectionEffect()
        {
            ressurectionEffect.SetActive(true);
            StartCoroutine(HideResurrectionEffect());
        }

        private IEnumerator HideResurrectionEffect()
        {
            // This is also a real-time wait, so the effect hides on schedule even while the game
            // is paused.
            yield return new WaitForSecondsRealtime(resurrectionEffectDuration);
            ressurectionEffect.SetActive(false);
        }

        private void AddProtectionToPlayer()
        {
            var buff = new PlayerBuff(BuffTypes.DamageProtection, protectionDuration);
            MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(buff);
        }
    }
}
