/*
 * Slows the player inside the pool by adding two negative buffs through Player_Master. Leaving the
 * pool removes the jump buff, cancels any pending wait and removes the speed buff if one has been
 * created.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
    public class Trap_MudPool : MonoBehaviour
    {
        /// <summary>
        /// Entered as positive numbers and negated when the buffs are built, giving -62 and -95 by
        /// default.
        /// </summary>
        public float speedDeduction = 62f;
        public float jumpHeightDeduction = 95f;

        // Components/GameObject references
        private Trap_Master trapMaster;

        private PlayerBuff playerBuffSpeed;
        private PlayerBuff playerBuffJump;

        // Vars references
        private Player_Controller playerController;

        /// <summary>
        /// Kept so that ExitTrap can stop a speed buff that is still waiting for the player to
        /// land.
        /// </summary>
        private Coroutine addModifierCoroutine;

        #region MONOBEHAVIOUR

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
            playerController = MasterSingleton<Player_Master>.Instance.GetComponent<Player_Controller>();
        }

        #endregion

        #region CALLBACKS

        private void TrapTriggered(GameObject collisionObject)
        {
            if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            // The jump buff is added on every entry. The speed buff follows at once for a grounded
            // player, but a player who arrives mid-jump gets it only when playerInJump turns
            // false.
            AddJumpModifier();

            if (playerController.playerInJump)
                addModifierCoroutine = StartCoroutine(AddSpeedModifierCoor());
            else
                AddSpeedModifier();
        }

        private void ExitTrap()
        {
            MasterSingleton<Player_Master>.Instance.CallEventRemoveModifier(playerBuffJump);

            if (addModifierCoroutine != null)
                StopCoroutine(addModifierCoroutine);

            // This field is null until AddSpeedModifier has run once, and in that case there is no
            // speed buff to remove.
            if (playerBuffSpeed != null)
                MasterSingleton<Player_Master>.Instance.CallEventRemoveModifier(playerBuffSpeed);
        }

        #endregion

        #region COROUTINES

        private IEnumerator AddSpeedModifierCoor()
        {
            yield return new WaitUntil(() => !playerController.playerInJump);
            AddSpeedModifier();
        }

        #endregion

        #region FUNCTIONS

        private void AddSpeedModifier()
        {
            playerBuffSpeed = new PlayerBuff(BuffTypes.Speed, 0);
            playerBuffSpeed.value = -speedDeduction;
            playerBuffSpeed.showUIEffects = false;
            MasterSingleton<Player_Master>.Instance.CallEventAddModifier(playerBuffSpeed);
        }

        private void AddJumpModifier()
        {
            playerBuffJump = new PlayerBuff(BuffTypes.Jump, 0);
            playerBuffJump.value = -jumpHeightDeduction;
            playerBuffJump.showUIEffects = false;
            MasterSingleton<Player_Master>.Instance.CallEventAddModifier(playerBuffJump);
        }

        #endregion
    }
}
