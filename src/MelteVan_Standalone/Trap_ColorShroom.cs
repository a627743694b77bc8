/*
 * Drives a mushroom trap that cycles through buff effects. For each effect it tints its sprite and
 * child particles with the buff color configured for that effect, and it gives the current buff to
 * the player on contact. Start shows the first effect. The activate event jumps to a random effect
 * and starts a loop that advances one effect every timeToNextEffect seconds, wrapping at the end,
 * until the game is over. Player entries reported by Trap_Master turn the current effect into a
 * PlayerBuff and send it to Player_Master.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	[RequireComponent(typeof(Trap_Activator))]
	public class Trap_ColorShroom : MonoBehaviour
	{
		public ColorShroomEffect[] colorShroomEffects;

		public float timeToNextEffect = 2f;
		/// <summary>
		/// Stays -1 until Start selects the first effect. ActivateTrap and the cycle loop then keep
		/// it within the effects array.
		/// </summary>
		private int currentEffectIndex = -1;

		Trap_Master trapMaster;
		SpriteRenderer spriteRenderer;

		private ParticleSystem[] particles;

		#region Unity methods

		private void Awake()
		{
			SetInitialReferences();
		}

		private void OnEnable()
		{
			trapMaster.EventActivateTrap += ActivateTrap;
			trapMaster.EventEnterTrap += PlayerEnterIntoTrap;
		}

		private void OnDisable()
		{
			trapMaster.EventActivateTrap -= ActivateTrap;
			trapMaster.EventEnterTrap -= PlayerEnterIntoTrap;
		}

		private void Start()
		{
			currentEffectIndex = 0;
			SetShroomColor();
		}

		#endregion

		#region Custom methods

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			spriteRenderer = GetComponent<SpriteRenderer>();
			particles = GetComponentsInChildren<ParticleSystem>();
		}

		private void ActivateTrap()
		{
			// The integer Random.Range excludes its upper bound, so with 4 effects this picks 0 to
			// 3.
			currentEffectIndex = UnityEngine.Random.Range(0, colorShroomEffects.Length);
			SetShroomColor();
			StartCoroutine(ChangeEffect(timeToNextEffect));
		}
		
		private void PlayerEnterIntoTrap(GameObject collisionObject)
		{
			if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
			{
				return;
			}

			ActivateShroomEffect();
		}

		private void ActivateShroomEffect()
		{
			ColorShroomEffect effect = colorShroomEffects[currentEffectIndex];
			PlayerBuff playerBuff = null;
			// CanNotJump carries no value. Any buff type without a case leaves playerBuff null, so
			// no buff is sent.
			switch (effect.buffType)
			{
				case BuffTypes.Jump:
					playerBuff = new PlayerBuff(BuffTypes.Jump, effect.duration);
					playerBuff.value = effect.value;
					break;
				case BuffTypes.Speed:
					playerBuff = new PlayerBuff(BuffTypes.Speed, effect.duration);
					playerBuff.value = effect.value;
					break;
				case BuffTypes.CanNotJump:
					playerBuff = new PlayerBuff(BuffTypes.CanNotJump, effect.duration);
					break;				
				case BuffTypes.Slow:
					playerBuff = new PlayerBuff(BuffTypes.Slow, effect.duration);
					playerBuff.value = effect.value;
					break;
				default:
					break;
			}

			if (playerBuff == null)
			{
				return;
			}

			MasterSingleton<Player_Master>.Instance.CallEventAddPlayerBuff(playerBuff);
		}

		private IEnumerator ChangeEffect(float delay)
		{
			yield return new WaitForSeconds(delay);

			currentEffectIndex++;
			// Wraps to the start. With 3 effects, index 2 becomes 3, which is above 2, so it
			// resets to 0.
			if (currentEffectIndex > colorShroomEffects.Length - 1)
			{
				currentEffectIndex = 0;
			}
			SetShroomColor();

			// The loop continues by starting a fresh coroutine each step and ends once the game is
			// over.
			if (!MasterSingleton<GameManager_Master>.Instance.gameOver)
			{
				StartCoroutine(ChangeEffect(timeToNextEffect));
			}
		}

		private void SetShroomColor()
		{
			// Takes the first configured color whose buff type matches the current effect. If none
			// matches, it logs an error and leaves the colors unchanged.
			BuffColors buffColor = Settings.gameSettings.buffColors.FirstOrDefault(c => c.buffType == colorShroomEffects[currentEffectIndex].buffType);
			if (buffColor == null)
			{
				Log.Error("Can not  find shroom's buff color");
				return;
			}
			Color color = buffColor.color;
			// The sprite fades to the new color over 0.3 seconds, while the particle start color
			// changes at once and applies to newly emitted particles.
			spriteRenderer.DOColor(color, 0.3f);
			if (particles == null)
			{
				return;
			}
			foreach (ParticleSystem p in particles)
			{
				ParticleSystem.MainModule main = p.main;
				main.startColor = color;
			}
		}

		#endregion
	}

	/// <summary>
	/// Serializable so each effect's buff type, duration and value can be set per trap in the
	/// inspector.
	/// </summary>
	[System.Serializable]
	public class ColorShroomEffect
	{
		public BuffTypes buffType;
		public float duration;
		public float value;
	}
}
