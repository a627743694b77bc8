/*
 * Turns 2D collision and trigger contacts into enter and exit events on the parent Trap_Master.
 * While a player exists, every entering object is reported, but only a player-tagged entry marks
 * the trap as triggered. With fireOnce set, all later entries are ignored once that happens. An
 * exit is passed on only for the player and only after a triggered entry. Each enable resets the
 * triggered flag.
 */
using UnityEngine;

namespace MelteVan
{
	public class Trap_Collision : MonoBehaviour
	{
		public bool fireOnce;

		private Trap_Master trapMaster;
		private bool trapTriggered;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			ResetTrap();
		}

		#endregion

		#region Custom methods

		private void SetInitialReferences()
		{
			trapMaster = GetComponentInParent<Trap_Master>();
		}

		private void ResetTrap()
		{
			trapTriggered = false;
		}

		private void OnCollisionEnter2D(Collision2D collision)
		{
			// The enabled check keeps a disabled component from reporting contacts.
			if (!enabled)
			{
				return;
			}

			EnterIntoTrap(collision.collider.gameObject);
		}

		private void OnCollisionExit2D(Collision2D collision)
		{
			if (!enabled)
			{
				return;
			}

			ExitTrap(collision.collider.gameObject);
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (!enabled)
			{
				return;
			}

			EnterIntoTrap(other.gameObject);
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			if (!enabled)
			{
				return;
			}

			ExitTrap(other.gameObject);
		}

		private void EnterIntoTrap(GameObject enteredObject)
		{
			if (MasterSingleton<Player_Master>.Instance == null)
			{
				return;
			}

			// Without fireOnce, trapTriggered is still set by a player entry, and that is what
			// allows the matching exit to be reported.
			if (fireOnce && trapTriggered)
			{
				return;
			}

			if (enteredObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				trapTriggered = true;
			}
			trapMaster.CallEventEnterTrap(enteredObject);
		}

		private void ExitTrap(GameObject exitObject)
		{
			if (trapTriggered && exitObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				trapMaster.CallEventExitTrap();
			}
		}

		#endregion
	}
}
