/*
 * Slows the player and lowers their jump while in water. On entry it sets two modifiers to the
 * negated speedDeduction and jumpDeduction and adds them, and on exit it removes the same
 * instances. Entry also starts a 2 s timer that then earns an achievement.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	public class Trap_Water : MonoBehaviour
	{
		public float speedDeduction;
		public float jumpDeduction;
		private Trap_Master trapMaster;
		private PlayerBuff speedDebuff;
		private PlayerBuff jumpDebuff;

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
			// Created once and reused, so each exit removes the exact objects that entry added.
			speedDebuff = new PlayerBuff(BuffTypes.Speed, 0);
			speedDebuff.showUIEffects = false;
			jumpDebuff = new PlayerBuff(BuffTypes.Jump, 0);
			jumpDebuff.showUIEffects = false;
		}

		private void TrapTriggered(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			// Negated here, so the public fields hold positive amounts to subtract.
			speedDebuff.value = -speedDeduction;
			jumpDebuff.value = -jumpDeduction;
			MasterSingleton<Player_Master>.Instance.CallEventAddModifier(speedDebuff);
			MasterSingleton<Player_Master>.Instance.CallEventAddModifier(jumpDebuff);
			// Exit does not stop this timer, so leaving within 2 s still earns the achievement.
			StartCoroutine(EarnAchievement());
		}

		private IEnumerator EarnAchievement()
		{
			yield return new WaitForSeconds(2);
			MasterSingleton<Achievements_Master>.Instance.CallEventEarnAchievement("Diver");
		}

		private void ExitTrap()
		{
			MasterSingleton<Player_Master>.Instance.CallEventRemoveModifier(speedDebuff);
			MasterSingleton<Player_Master>.Instance.CallEventRemoveModifier(jumpDebuff);
		}
	}
}
