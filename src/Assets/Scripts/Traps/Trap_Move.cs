/*
 * Moves a platform back and forth along one axis and can add a random wobble across that axis.
 * EventActivateTrap starts two independent tween loops, SetVelocity for the main legs and
 * UpdateAmplitude for the wobble, and each loop re-calls itself from OnComplete.
 * DOBlendableLocalMoveBy lets both relative moves add up on the same transform.
 * EventDeactivateTrap and OnDisable kill every tween on the transform, and OnEnable puts the
 * platform back at its Awake position with the move budget refilled.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Trap_Master))]
    public class Trap_Move : MonoBehaviour
    {
        [Header("Move")]
        [SerializeField] protected MoveDirection direction;
        [SerializeField] protected float moveDistance;
        [SerializeField] protected float moveSpeed;
        /// <summary>
        /// Number of legs before the platform stops. A value of zero or less skips the count check
        /// in SetVelocity, so the platform moves forever.
        /// </summary>
        [SerializeField] protected int movesCount;

        [Header("Amplitude")]
        [SerializeField] protected float amplitudeDistanceMin;
        [SerializeField] protected float amplitudeDistanceMax;
        [SerializeField] protected Ease amplitudeEase = Ease.InOutSine;
        [SerializeField] protected float amplitudeSpeed;

        // Components references
        private Trap_Master trapMaster;

        // Vars references
        private MoveDirection curDirection;

        private MoveDirection curAmplitudeDirection;
        private int movesLeft;
        /// <summary>
        /// Captured once in Awake. ResetPlatform returns the platform here, and the wobble measures
        /// its current offset from this point.
        /// </summary>
        private Vector3 originPlatformPosition;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            ResetPlatform();

            trapMaster.EventActivateTrap += ActivateMove;
            trapMaster.EventDeactivateTrap += DeactivateMove;
        }

        private void OnDisable()
        {
            // Passing false kills the tweens without completing them, so their OnComplete
            // callbacks do not restart the loops.
            transform.DOKill(false);

            trapMaster.EventActivateTrap -= ActivateMove;
            trapMaster.EventDeactivateTrap -= DeactivateMove;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();
            originPlatformPosition = transform.localPosition;
        }

        private void ResetPlatform()
        {
            movesLeft = movesCount;
            // None makes the next RevertDirection pick the configured direction, so the first leg
            // always goes that way.
            curDirection = MoveDirection.None;
            transform.localPosition = originPlatformPosition;
        }

        private void ActivateMove()
        {
            SetVelocity();
            UpdateAmplitude();
        }

        private void DeactivateMove()
        {
            transform.DOKill(false);
        }

        private void SetVelocity()
        {
            // Example with movesCount 2: the first two calls leave movesLeft at 1 and then 0 and
            // start legs. The third call finds 0 and stops.
            if (movesCount > 0)
            {
                if (movesLeft == 0)
                {
                    // This also ends the wobble tween, since both loops target this transform.
                    transform.DOKill(false);
                    return;
                }
                else
                    movesLeft--;
            }

            RevertDirection();
            var targetPosition = GetMoveTargetPosition();
            // A zero offset, which comes from direction None or moveDistance 0, ends the loop
            // here.
            if (targetPosition == Vector3.zero)
                return;

            // Example: moveDistance 3 and moveSpeed 1.5 give a 2 s leg. The Linear ease keeps the
            // speed constant across the leg.
            var moveDuration = GetMoveDuration(targetPosition);
            transform.DOBlendableLocalMoveBy(targetPosition, moveDuration).SetEase(Ease.Linear).OnComplete(SetVelocity);
        }

        private void UpdateAmplitude()
        {
            // With both bounds at zero or below, the wobble is off and no loop starts.
            if (amplitudeDistanceMin <= 0 && amplitudeDistanceMax <= 0)
                return;

            // The direction is flipped through GetReverted before each leg. The leg's offset and
            // its duration both follow the new value.
            curAmplitudeDirection = curAmplitudeDirection.GetReverted();
            var targetPosition = GetAmplitudeTargetPosition();
            var moveDuration = GetAmplitudeDuration(targetPosition);

            transform.DOBlendableLocalMoveBy(targetPosition, moveDuration).SetEase(amplitudeEase).OnComplete(UpdateAmplitude);
        }

        /// <summary>
        /// Picks the axis perpendicular to the main move: Right for vertical platforms, Up for
        /// horizontal ones. Any other value leaves curAmplitudeDirection unchanged.
        /// </summary>
        private void SetAmplitudeDirection()
        {
            switch (direction)
            {
                case MoveDirection.Up:
                case MoveDirection.Down:
                    curAmplitudeDirection = MoveDirection.Right;
                    break;

                case MoveDirection.Left:
                case MoveDirection.Right:
                    curAmplitudeDirection = MoveDirection.Up;
                    break;
            }
        }

        /// <summary>
        /// Duration is distance over amplitudeSpeed on the wobble's own axis; for example, 1.0
        /// units at speed 2 takes 0.5 s. None gives 0.
        /// </summary>
        private float GetAmplitudeDuration(Vector3 targetPosition)
        {
            switch (curAmplitudeDirection)
            {
                case MoveDirection.Up:
                case MoveDirection.Down:
                    return Mathf.Abs(targetPosition.y) / amplitudeSpeed;

                case MoveDirection.Left:
                case MoveDirection.Right:
                    return Mathf.Abs(targetPosition.x) / amplitudeSpeed;
            }
            return 0f;
        }

        /// <summary>
        /// Flips the leg on each call, so legs alternate between the configured direction and its
        /// opposite.
        /// </summary>
        private void RevertDirection()
        {
            switch (curDirection)
            {
                case MoveDirection.None:
                    curDirection = direction;
                    break;

                case MoveDirection.Up:
                    curDirection = MoveDirection.Down;
                    break;

                case MoveDirection.Down:
                    curDirection = MoveDirection.Up;
                    break;

                case MoveDirection.Left:
                    curDirection = MoveDirection.Right;
                    break;

                case MoveDirection.Right:
                    curDirection = MoveDirection.Left;
                    break;
            }
        }

        private Vector3 GetMoveTargetPosition()
        {
            switch (curDirection)
            {
                case MoveDirection.Up:
                    return new Vector3(0, moveDistance, 0);

                case MoveDirection.Down:
                    return new Vector3(0, -moveDistance, 0);

                case MoveDirection.Left:
                    return new Vector3(-moveDistance, 0, 0);

                case MoveDirection.Right:
                    return new Vector3(moveDistance, 0, 0);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// With amplitudeStarted true, the leg covers the current offset from the origin on that
        /// axis plus a random distance, so it swings past the origin. Example: going Up with the
        /// platform 0.4 below the origin and a roll of 0.6 moves +1.0 and ends 0.6 above. With
        /// false, only the random distance is used; this is the first leg, started from None.
        /// </summary>
        private Vector3 GetAmplitudeTargetPosition(bool amplitudeStarted = true)
        {
            var amplitudeDistance = Random.Range(amplitudeDistanceMin, amplitudeDistanceMax);
            var targetPosition = Vector3.zero;
            var amplitudePosition = 0f;
            switch (curAmplitudeDirection)
            {
                case MoveDirection.Up:
                    amplitudePosition = Mathf.Abs(transform.localPosition.y - originPlatformPosition.y);
                    targetPosition = new Vector3(0, amplitudeStarted ? amplitudePosition + amplitudeDistance : amplitudeDistance, 0);
                    break;

                case MoveDirection.Down:
                    amplitudePosition = Mathf.Abs(transform.localPosition.y - originPlatformPosition.y);
                    targetPosition = new Vector3(0, amplitudeStarted ? -(amplitudePosition + amplitudeDistance) : -amplitudeDistance, 0);
                    break;

                case MoveDirection.Left:
                    amplitudePosition = Mathf.Abs(transform.localPosition.x - originPlatformPosition.x);
                    targetPosition = new Vector3(amplitudeStarted ? -(amplitudePosition + amplitudeDistance) : -amplitudeDistance, 0, 0);
                    break;

                case MoveDirection.Right:
                    amplitudePosition = Mathf.Abs(transform.localPosition.x - originPlatformPosition.x);
                    targetPosition = new Vector3(amplitudeStarted ? amplitudePosition + amplitudeDistance : amplitudeDistance, 0, 0);
                    break;

                case MoveDirection.None:
                    // For an Up/Down or Left/Right direction this sets a concrete axis, and the
                    // recursive call then computes the first leg from the current spot.
                    SetAmplitudeDirection();
                    targetPosition = GetAmplitudeTargetPosition(false);
                    break;
            }
            return targetPosition;
        }

        private float GetMoveDuration(Vector3 targetPosition)
        {
            // Uses the configured direction rather than curDirection. RevertDirection only swaps
            // within one axis, so both lie on the axis actually being moved on.
            switch (direction)
            {
                case MoveDirection.Up:
                case MoveDirection.Down:
                    return Mathf.Abs(targetPosition.y) / moveSpeed;

                case MoveDirection.Left:
                case MoveDirection.Right:
                    return Mathf.Abs(targetPosition.x) / moveSpeed;
            }
            return 0f;
        }
    }
}
