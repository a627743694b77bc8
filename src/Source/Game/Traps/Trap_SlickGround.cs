/*
 * Applies a slick-ground effect while the player is in this trap. On entry it adds buffs that
 * block stopping and jumping, then waits until the player is out of a jump and adds a Speed
 * modifier valued at speedReduction. On exit it stops that wait and removes the modifier, if it
 * was added, and both buffs. Entry and exit arrive through Trap_Master events subscribed in
 * OnEnable, so Awake must have cached trapMaster before then.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	public class Trap_SlickGround : MonoBehaviour
	{
		/// <summary>
		/// Used unchanged as the Speed modifier's value; nothing in this class negates it.
		/// </summary>
		public float speedReduction = 10;

		private Trap_Master trapMaster;
		private PlayerBuff playerBuffSpeed;
		private PlayerBuff playerBuffCanNotStop;
		private PlayerBuff playerBuffCanNotJump;
		private Coroutine speedCoroutine;
		private Player_Controller playerController;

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

		private void TrapTriggered(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			// The speed modifier is created later by the coroutine, not here, so the player can
			// leave before it exists.
			speedCoroutine = StartCoroutine(IncreaseSpeed());
			playerBuffCanNotStop = new PlayerBuff(BuffTypes.CanNotStop, 0);
			playerBuffCanNotJump = new PlayerBuff(BuffTypes.CanNotJump, 0);
			playerBuffCanNotStop.showUIEffects = false;
			playerBuffCanNotJump.showUIEffects = false;
			MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuffCanNotStop);
			MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuffCanNotJump);
		}

		private void ExitTrap()
		{
			if (speedCoroutine != null)
			{
				StopCoroutine(speedCoroutine);
			}

			// Null when the player left before landing, because the coroutine never got as far as
			// creating the modifier. Clearing it afterwards keeps a second exit from removing it
			// again.
			if (playerBuffSpeed != null)
			{
				MasterSingleton<Player_Master>.Instance.CallEventRemoveModifier(playerBuffSpeed);
				playerBuffSpeed = null;
			}

			MasterSingleton<Player_Master>.Instance.CallEventRemovePlayerBuff(playerBuffCanNotStop);
			MasterSingleton<Player_Master>.Instance.CallEventRemovePlayerBuff(playerBuffCanNotJump);
		}

		private IEnumerator IncreaseSpeed()
		{
			// Waits for landing so the speed change never starts in the middle of a jump.
			yield return new WaitUntil(() => !playerController.playerInJump);
			playerBuffSpeed = new PlayerBuff(BuffTypes.Speed, 0);
			playerBuffSpeed.value = speedReduction;
			playerBuffSpeed.showUIEffects = false;
			MasterSingleton<Player_Master>.Instance.CallEventAddModifier(playerBuffSpeed);
		}
	}
}
