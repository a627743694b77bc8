/*
 * Moves the chase dragon along the path the player leaves behind, in Update or FixedUpdate as
 * Settings chooses. Each tick it picks a facing direction and derives speed from the base speed,
 * the dragon's x position and any Stink buff near the player. It then aims velocity at the next
 * path point raised by the fly height, tries an attack within four units, translates, and sets the
 * Animator state. Path points behind the head are removed from Player_Path's list, which this
 * class shares with the player. Dragon_Master events stop and restart movement, end attacks, and
 * raise or lower the base speed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelteVan
{
    /// <summary>
    /// Main Chase Dragon movement controller
    /// </summary>
    [DisallowMultipleComponent]
    public class Dragon_FollowPath : MonoBehaviour
    {
        float maxSpeed;
        float baseSpeed;

        bool useFixedUpdate;

        /// <summary>
        /// This is the height above each path point that the dragon aims for; when currentFlyHeight
        /// differs from it, velocity uses full horizontal speed and unscaled vertical speed.
        /// </summary>
        const float flyHeight = 4f;
        float flyHeightSmoothing;
        const float accelerationTime = 4f;

        Player_Path playerPath;
        Player_Die playerDie;

        Vector2 velocity;

        Transform dragonHead;

        Animator dragonAnimator;
        bool stopped;

        float currentFlyHeight;

        const float minPlayerDistance = 4f;
        [HideInInspector]
        public bool inAttack;

        /// <summary>
        /// Angles to the next point steeper than this use fallGravity instead of 3 as the vertical
        /// multiplier.
        /// </summary>
        const float fallAngle = 80;
        const float fallGravity = 6;

        enum Direction { Forward, Backward };
        Direction direction;

        bool canRun;

        /// <summary>
        /// These layers, when found below the head, mark a stretch where the dragon lands and runs.
        /// </summary>
        public LayerMask runawayCollisionMask;

        float speedDeduction;

        float runY;

        float groundDistance;

        /// <summary>
        /// X offset from root to head, measured at start; it shifts path trimming and the fallback
        /// target so they refer to the head.
        /// </summary>
        float dragonCenterToHeadDistance;

        /// <summary>
        /// When turning to face backward, the dragon only mirrors once it is more than this far
        /// from the player horizontally.
        /// </summary>
        const float distanceToTurnDragon = 5;

        public List<Vector2> removedPath;
        DebugTerrainInfoRefs debugTerrainInfoRefs;

        void OnEnable()
        {
            MasterSingleton<Dragon_Master>.Instance.EventStopMove += StopMove;
            MasterSingleton<Dragon_Master>.Instance.EventStartMove += StartMove;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack += EndAttack;
            MasterSingleton<Dragon_Master>.Instance.EventSpeedIncrease += IncreaseSpeed;
            MasterSingleton<Dragon_Master>.Instance.EventSpeedDeduction += DeductSpeed;
        }

        void OnDisable()
        {
            if (MasterSingleton<Dragon_Master>.Instance == null) return;

            MasterSingleton<Dragon_Master>.Instance.EventStopMove -= StopMove;
            MasterSingleton<Dragon_Master>.Instance.EventStartMove -= StartMove;
            MasterSingleton<Dragon_Master>.Instance.EventEndAttack -= EndAttack;
            MasterSingleton<Dragon_Master>.Instance.EventSpeedIncrease -= IncreaseSpeed;
            MasterSingleton<Dragon_Master>.Instance.EventSpeedDeduction -= DeductSpeed;
        }

        // Use this for initialization
        void Start ()
        {
            SetInitialReferences();
            CheckAsserts();

            currentFlyHeight = flyHeight;
        }

        void SetInitialReferences()
        {
            // Without a player nothing is initialised, and Update and FixedUpdate return early in
            // that case too.
            if (Player_Master.Instance == null) return;

            useFixedUpdate = Settings.gameSettings.useFixedUpdate;

            baseSpeed = Settings.difficultySettings.Characters.initialDragonSpeed;
            maxSpeed = baseSpeed;
            playerPath = Player_Master.Instance.GetComponent<Player_Path>();
            playerDie = Player_Master.Instance.GetComponent<Player_Die>();

            // The first child is used as the head.
            dragonHead = transform.GetChild(0);
            dragonAnimator = GetComponentInChildren<Animator>();

            UpdateDragonDirection();
            var dir = direction == Direction.Forward ? 1 : -1;
            velocity.x = Vector2.right.x * maxSpeed * dir;

            dragonCenterToHeadDistance = dragonHead.position.x - transform.position.x;
            debugTerrainInfoRefs = SceneReferences.GetReference<DebugTerrainInfoRefs>();
        }

        void CheckAsserts()
        {
            if (Player_Master.Instance == null) return;
        }

        void DeductSpeed(float value)
        {
            // Base speed changes persist, and UpdateSpeed rescales them every tick.
            baseSpeed -= value;
        }

        void IncreaseSpeed(float value)
        {
            baseSpeed += value;
        }
        
        void FixedUpdate ()
        {
            if (!useFixedUpdate) return;

            if (Player_Master.Instance == null || Player_Master.Instance.AlmostDead) return;

            UpdateDragonDirection();
            UpdateSpeed();

            CalculateVelocity();

            Vector3 fixedVelocity = velocity * Time.fixedDeltaTime;
            transform.Translate(fixedVelocity);
            UpdateAnimationVariables();
        }

        void Update()
        {
            if (useFixedUpdate) return;

            if (Player_Master.Instance == null || Player_Master.Instance.AlmostDead) return;

            UpdateDragonDirection();
            UpdateSpeed();

            CalculateVelocity();

            Vector2 deltaVelocity = velocity * Time.deltaTime;
            transform.Translate(deltaVelocity);
            UpdateAnimationVariables();
        }

        void UpdateSpeed()
        {
            var distance = Mathf.FloorToInt(transform.position.x);
            // Example: base 5, x 200, DiffIncreaseDistance 100 and dragonSpeedIncreaseProc 10 give
            // increaseProc 1.2 and maxSpeed 6.
            float increaseProc = 1f + distance / Settings.difficultySettings.DiffIncreaseDistance *  Settings.difficultySettings.Characters.dragonSpeedIncreaseProc / 100f;
            maxSpeed = baseSpeed * increaseProc;

            speedDeduction = 0;
            PlayerBuff bonus = null;
            if (Player_Master.Instance.Bonuses.Count > 0)
            {
                // Sorting by value2 first makes this pick the Stink buff with the smallest value2.
                bonus = Player_Master.Instance.Bonuses.OrderBy(b => b.value2).FirstOrDefault(b => b.buffType == BuffTypes.Stink);
            }

            // value2 acts as a range: only inside it does the buff apply, taking value percent off
            // maxSpeed, e.g. 50 percent of 6 leaves speed 3.
            if (bonus == null || GetDistanceToPlayer() >= bonus.value2) return;

            speedDeduction = maxSpeed * bonus.value / 100;
        }

        void CalculateVelocity()
        {
            var dir = direction == Direction.Forward ? 1 : -1;
            var targetVelocityX = Vector2.right.x * (maxSpeed - speedDeduction) * dir;

            Vector2 nextPoint = GetNextPoint();

            // A non-zero runY replaces the target height with the runway level; zero means no
            // runway.
            if (runY != 0)
                nextPoint = new Vector2(nextPoint.x, runY);

            // This is the elevation of the line from the dragon to the next point, from 0 to 180
            // degrees: dragon (0,0) and point (3,4) give 53.13 degrees.
            var angle = GetAngleBetweenPoints(nextPoint, transform.position);

            var sign = nextPoint.y > transform.position.y ? 1f : -1f;

            var vel = Mathf.Abs(targetVelocityX);
            var dy = Mathf.Sin(angle * Mathf.Deg2Rad) * vel;
            var dx = Mathf.Cos(angle * Mathf.Deg2Rad) * vel * Mathf.Sign(targetVelocityX);

            // Gravity scales only the vertical part: at 53.13 degrees and speed 6, dx is 3.6 and
            // dy is 4.8 times 3, i.e. 14.4.
            float gravity = angle > fallAngle ? fallGravity : 3;

            // While the fly height is off its target, horizontal speed is the full target and
            // vertical speed is not amplified.
            if (currentFlyHeight != flyHeight)
            {
                gravity = 1;
                dx = targetVelocityX;
            }


            velocity.x = dx;
            velocity.y = dy * sign * gravity;

            // After the player dies, the stop flag is ignored so the dragon can fly away.
            if (stopped && !playerDie.playerIsDead)
            {
                velocity.x = 0.0f;
                velocity.y = 0.0f;
            }

            TryAttackPlayer();

            UpdateDebugPanelInfo();
        }

        void TryAttackPlayer()
        {
            // An attack needs the head within four units of the player, behind the player on x,
            // and a live player in a running game.
            if (GetDistanceToPlayer() > minPlayerDistance) return;

            if (dragonHead.transform.position.x >= Player_Master.Instance.transform.position.x) return;

            if (playerDie.playerIsDead || MasterSingleton<GameManager_Master>.Instance.gameOver) return;

            Attack();

            velocity.x = 0.0f;
            velocity.y = 0.0f;
        }

        void UpdateDebugPanelInfo()
        {
            if (debugTerrainInfoRefs == null) return;

            var currentFallDelayRange = GetCurrentFallDelayRange();

            debugTerrainInfoRefs.characterSpeedInfoText.text = $"Player speed: {MasterSingleton<Player_Master>.Instance.Speed}, Dragon Speed: {maxSpeed - speedDeduction}";
            debugTerrainInfoRefs.stalactitesInfoText.text = $"Stalactite current fall delay range: {currentFallDelayRange}";
        }

        float GetCurrentFallDelayRange()
        {
            float maxValue = Settings.difficultySettings.Traps.stalactiteFallDelayRange;
            // Example: range 2, player x 200, DiffIncreaseDistance 100 and a decrease setting of
            // 10 give 0.2 and a displayed range of 1.6.
            float decreaseProc = Mathf.FloorToInt(Player_Master.Instance.transform.position.x) / Settings.difficultySettings.DiffIncreaseDistance * Settings.difficultySettings.Traps.stalactiteFallRangeDecreaseProc / 100f;

            return maxValue - maxValue * decreaseProc;
        }
        
        void CheckRunaway()
        {
            groundDistance = 0;
            // This is an unbounded downward ray from the head; a hit on runawayCollisionMask
            // enables running, and a second ray finds the ground to set runY 1.7 above it.
            RaycastHit2D hit = Physics2D.Raycast(dragonHead.position, Vector2.down, Mathf.Infinity, runawayCollisionMask);
            Debug.DrawRay(dragonHead.position, Vector2.down, Color.red);
            if (hit)
            {
                canRun = true;

                RaycastHit2D groundHit = Physics2D.Raycast(dragonHead.position, Vector2.down, Mathf.Infinity, 256);
                if (groundHit)
                {
                    runY = groundHit.point.y + 1.7f;
                    groundDistance = groundHit.distance - 1.7f;
                    currentFlyHeight = Mathf.SmoothDamp(currentFlyHeight, 0, ref flyHeightSmoothing, accelerationTime);
                    currentFlyHeight = 0;
                }
            }
            else
            {
                canRun = false;

                runY = 0;

                // Off the runway, fly height eases back to flyHeight over about accelerationTime
                // seconds.
                currentFlyHeight = Mathf.SmoothDamp(currentFlyHeight, flyHeight, ref flyHeightSmoothing, accelerationTime);
            }
        }

        Vector2 GetNextPoint()
        {
            // This mutates the player's path list: points at or behind the head's x are dropped
            // for everyone using it.
            playerPath.path.RemoveAll(v => v.x <= transform.position.x + dragonCenterToHeadDistance);
            var nextPoint = playerPath.path.Where(point => point.x >= transform.position.x).FirstOrDefault();
            // FirstOrDefault yields Vector2.zero when no point qualifies, which selects a target
            // at the player's position shifted back by the head offset.
            if (nextPoint == Vector2.zero)
                nextPoint = new Vector2(Player_Master.Instance.transform.position.x - dragonCenterToHeadDistance, Player_Master.Instance.transform.position.y); 

            nextPoint = new Vector2(nextPoint.x, nextPoint.y + currentFlyHeight);

            // An off-screen target is dropped and the search repeats; each round removes one point
            // and stops when one point is left, so it ends.
            if (IsVectorOutsideView(nextPoint) && playerPath.path.Count > 1)
            {
                playerPath.path.RemoveAt(0);
                return GetNextPoint();
            }

            // With a dead player, the target lies 50 units toward negative x at the current
            // height, so the dragon retreats.
            if (playerDie.playerIsDead)
                nextPoint = new Vector2(transform.position.x - 50f, transform.position.y);

            return nextPoint;
        }

        bool IsVectorOutsideView(Vector2 vector)
        {
            var screenPoint = Camera.main.WorldToViewportPoint(vector);
            // On screen means in front of the camera, with x above 0 and y strictly between 0 and
            // 1.
            var onScreen = screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.y > 0 && screenPoint.y < 1;
            return !onScreen;
        }

        float GetAngleBetweenPoints(Vector2 point1, Vector2 point2)
        {
            var intermediateVector = new Vector2(point1.x, point2.y);
            return 180 - Mathf.Abs(AngleBetweenVector2(point2 - intermediateVector, point1 - point2));
        }

        float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            var sign = Vector2.Dot(new Vector2(-vec1.y, vec1.x), vec2) < 0 ? -1f : 1f;
            return Vector2.Angle(vec1, vec2) * sign;
        }

        void UpdateDragonDirection()
        {
            // Only death and game over mirror the sprite; in normal play, direction changes the
            // velocity sign without touching the scale.
            if (playerDie.playerIsDead)
            {
                direction = Direction.Backward;
                TurnAroundDragon();
                return;
            }

            if (MasterSingleton<GameManager_Master>.Instance.gameOver)
            {
                direction = Direction.Forward;
                TurnAroundDragon();
                return;
            }

            direction = dragonHead.transform.position.x < Player_Master.Instance.transform.position.x ? Direction.Forward : Direction.Backward;
        }

        void TurnAroundDragon()
        {
            // Forward forces a positive scale; backward sets a negative scale only beyond
            // distanceToTurnDragon, so near the player the sprite keeps its last side.
            if(direction == Direction.Forward)
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            else if(Mathf.Abs(Player_Master.Instance.transform.position.x - transform.position.x) > distanceToTurnDragon)
                transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        }

        public float GetDistanceToPlayer()
        {
            // The head is lowered by currentFlyHeight, so flying height does not count toward the
            // player distance.
            return Vector3.Distance(Player_Master.Instance.transform.position, new Vector2(dragonHead.position.x, dragonHead.position.y - currentFlyHeight)); 
        }

        void Attack()
        {
            if (Player_Master.Instance.AlmostDead)
            {
                inAttack = false;
                return;
            }

            // Only one start-attack request is sent per attack; EndAttack clears the flag.
            if(inAttack) return;

            inAttack = true;

            MasterSingleton<Dragon_Master>.Instance.CallEventStartAttackAnimation();
        }

        void EndAttack()
        {
            inAttack = false;
        }

        void StopMove()
        {
            stopped = true;
        }

        void StartMove()
        {
            stopped = false;
        }

        void UpdateAnimationVariables()
        {
            // On game over the state is forced to Fly and the remaining checks are skipped.
            if (MasterSingleton<GameManager_Master>.Instance.gameOver)
            {
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Fly);
                return;
            }

            if(!stopped)
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Fly);

            // Run needs a runway and a head near the ground; near-zero horizontal velocity turns
            // it to Idle.
            if (canRun && groundDistance <= .2f)
            {
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Run);
                if (velocity.x <= .01f)
                    dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Idle);
            }

            if (MasterSingleton<GameManager_Master>.Instance.gameOver)
                dragonAnimator.SetInteger(AnimConstants.Dragon.State, AnimConstants.DragonStates.Idle);
        }
    }
}
