/*
 * Once activated, raises and drops a wall sprite in a loop with DOTween. MoveUp rises to
 * moveDistance at topSpeed and MoveDown returns to 0 at downSpeed; each starts after a 1 s delay
 * and starts the other when it completes. wallFallingDown marks the downward phase. Only then does
 * player contact count: the wall is cut short just above the player's head, damages, and heads
 * back up. Deactivation, including level failure, kills the tweens wherever they are.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
	[RequireComponent(typeof(Trap_Master))]
	public class Trap_StoneWall : MonoBehaviour
	{
		[SerializeField] protected float moveDistance;
		[SerializeField] protected float topSpeed;
		[SerializeField] protected float downSpeed;
		[SerializeField] protected Transform wallSprites;

		/// <summary>
		/// Applied before every move, so one loop takes moveDistance/topSpeed +
		/// moveDistance/downSpeed + 2 s.
		/// </summary>
		private readonly float downDelay = 1;
		private Trap_Master trapMaster;
		private bool useFixedUpdate;
		private ParticleSystem[] dustParticles;
		private Vector3 originWallSpritesPosition;
		private bool wallFallingDown;

		private void Awake()
		{
			SetInitialReferences();
			CheckAsserts();
			originWallSpritesPosition = wallSprites.localPosition;
		}

		private void OnEnable()
		{
			trapMaster.EventActivateTrap += ActivateMove;
			trapMaster.EventDeactivateTrap += DeactivateMove;
			MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed += DeactivateMove;
			trapMaster.EventEnterTrap += DamagePlayer;
			// Each enable puts the wall back at the height captured in Awake.
			wallSprites.localPosition = originWallSpritesPosition;
		}

		private void OnDisable()
		{
			trapMaster.EventActivateTrap -= ActivateMove;
			trapMaster.EventDeactivateTrap -= DeactivateMove;
			// The singleton is checked for null before unsubscribing; OnEnable does not check it.
			if(MasterSingleton<LevelManager_Master>.Instance != null) MasterSingleton<LevelManager_Master>.Instance.EventLevelFailed -= DeactivateMove;
			trapMaster.EventEnterTrap -= DamagePlayer;
		}

		private void SetInitialReferences()
		{
			trapMaster = GetComponent<Trap_Master>();
			dustParticles = GetComponentsInChildren<ParticleSystem>();
			useFixedUpdate = Settings.gameSettings.useFixedUpdate;
		}
		
		private void CheckAsserts()
		{
		}

		private void DamagePlayer(GameObject enteredObject)
		{
			if (wallFallingDown && enteredObject == MasterSingleton<Player_Master>.Instance.gameObject)
			{
				// Kills the falling tween first, so its OnComplete cannot start a second MoveUp
				// next to the one below.
				wallSprites.DOKill();
				MoveWallToPlayerHeadPosition();
				trapMaster.CallEventDoDamage();
				// MoveUp's 1 s delay lets the 0.2 s head-stop tween finish before the wall rises.
				MoveUp();
			}
		}

		private void MoveWallToPlayerHeadPosition()
		{
			var endPlayerHead = MasterSingleton<Player_Master>.Instance.boxCollider.bounds.max;

			// The target y is the top of the player's box collider in the wall parent's space plus
			// 0.5, so the wall rests on the head rather than inside it.
			var endPosition = new Vector3(wallSprites.localPosition.x, wallSprites.parent.InverseTransformPoint(endPlayerHead).y + 0.5f, wallSprites.localPosition.z);
			wallSprites.DOLocalMove(endPosition, 0.2f).SetEase(Ease.OutBounce);
		}

		private void ShowDust()
		{
			foreach (var dustParticle in dustParticles)
			{
				dustParticle.Play();
			}
		}

		private void ActivateMove()
		{
			// Exact comparison: only a wall resting at 0 starts by rising; any other height starts
			// by falling.
			if (wallSprites.localPosition.y == 0)
			{
				MoveUp();
			}
			else
			{
				MoveDown();
			}
		}

		private void MoveUp()
		{
			wallFallingDown = false;
			var endPosition = new Vector3(0, moveDistance, 0);
			float duration = moveDistance / topSpeed;
			wallSprites.DOLocalMove(endPosition, duration).SetEase(Ease.Linear).SetDelay(downDelay).OnComplete(MoveDown).OnStart(() => {trapMaster.CallEventPlayTrapSound(0);});
		}

		private void MoveDown()
		{
			wallFallingDown = true;
			trapMaster.CallEventStopTrapSound();
			var endPosition = new Vector3(0, 0, 0);
			float duration = moveDistance / downSpeed;
			wallSprites.DOLocalMove(endPosition, duration).SetEase(Ease.InSine).SetDelay(downDelay).OnComplete(() =>
			{
				trapMaster.CallEventPlayTrapSound(1);
				MoveUp();
				ShowDust();
			});
		}
		
		private void DeactivateMove()
		{
			Debug.Log("DeactivateMove");
			wallSprites.DOKill();
		}
	}
}
