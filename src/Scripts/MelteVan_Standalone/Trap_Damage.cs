/*
 * Applies a trap's damage to the player when Trap_Master raises its damage event, at most once per
 * half-second window. The amount is fixed in Start from the serialized base damage. It is
 * optionally multiplied by the trap's absolute X scale and raised with its X position according to
 * the difficulty settings.
 */
using System.Collections;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	public class Trap_Damage : MonoBehaviour
	{
		[SerializeField]
		protected int originDamageAmount;
		[SerializeField]
		protected bool scaleDepends;

		private Trap_Master trapMaster;
		private int damageAmount;

		/// <summary>
		/// After a hit, further damage events are ignored for this many seconds.
		/// </summary>
		private const float minDamageInterval = 0.5f;
		private bool canDamage;

		#region Unity funcs

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			canDamage = true;
			trapMaster.EventDoDamage += DoDamage;
		}

		private void OnDisable()
		{
			trapMaster.EventDoDamage -= DoDamage;
		}

		#endregion

		#region Custom funcs

		private void SetInitialReferences()
		{
			canDamage = true;
			trapMaster = GetComponent<Trap_Master>();
		}

		private void Start()
		{
			CalculateDamage();
		}

		private void CalculateDamage()
		{
			float scalePart = 1f;
			float diffPart = 1f;

			if (scaleDepends)
			{
				// The absolute value keeps a mirrored trap, with negative X scale, from dealing
				// negative damage.
				scalePart = Mathf.Abs(transform.localScale.x);
			}

			int trapPosition = Mathf.FloorToInt(transform.position.x);
			// With the trap at x = 200, DiffIncreaseDistance 100 and damageIncreaseProc 10, this
			// gives 1 + 2 * 10 / 100 = 1.2. A base of 50 at scale 1 then deals floor(60) = 60.
			diffPart = 1f + trapPosition / Settings.difficultySettings.DiffIncreaseDistance * Settings.difficultySettings.Main.damageIncreaseProc / 100f;

			damageAmount = Mathf.FloorToInt(originDamageAmount * scalePart * diffPart);
		}

		private void DoDamage()
		{
			if (!canDamage)
			{
				return;
			}

			// The flag is cleared before the call and restored by EnableDamage, which makes the
			// cooldown window.
			canDamage = false;
			MasterSingleton<Player_Master>.Instance.CallEventTakeDamage(damageAmount);
			StartCoroutine(EnableDamage());
		}

		private IEnumerator EnableDamage()
		{
			yield return new WaitForSeconds(minDamageInterval);

			canDamage = true;
		}

		#endregion
	}
}
