/*
 * Deals repeated damage to the player while they stay in the trap. An EventEnterTrap from the
 * shared Trap_Master starts a chain of DoDamage coroutines; each one raises EventDoDamage and
 * schedules the next, and EventExitTrap stops the chain.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    public class Trap_Lava : MonoBehaviour
    {
        public float damageInterval = 1f;

        // Components references

        private Trap_Master trapMaster;

        // Vars references
        private Coroutine trapCoroutine;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            trapMaster.EventEnterTrap += TrapTriggered;
            trapMaster.EventExitTrap += ExitTrap;
        }

        private void OnDisable()
        {
            trapMaster.EventEnterTrap -= TrapTriggered;
            trapMaster.EventExitTrap -= ExitTrap;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
        }

        private void TrapTriggered(GameObject collisionObject)
        {
            if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            // A delay of 0 lands the first hit on entry. With damageInterval 1, later hits follow
            // at 1 s, 2 s and so on.
            trapCoroutine = StartCoroutine(DoDamage(0));
        }

        private IEnumerator DoDamage(float delay)
        {
            yield return new WaitForSeconds(delay);
            trapMaster.CallEventDoDamage();

            if (!MasterSingleton<GameManager_Master>.Instance.gameOver)
            {
                // Each run ends right after starting the next, so trapCoroutine holds the latest
                // link for ExitTrap to stop. Chaining halts once gameOver is set.
                trapCoroutine = StartCoroutine(DoDamage(damageInterval));
            }
        }

        private void ExitTrap()
        {
            StopCoroutine(trapCoroutine);
        }
    }
}
