/*
 * Animates a picked-up note: it circles around its local origin, then flies to the player,
 * shrinking and fading, and is destroyed when close enough. OnEnable resets the speed, angle and
 * picked-up flag and puts the note on the circle. Pickup plays a sound, stops the item's other
 * animations and runs a 0.6 s circling phase in a coroutine. After that phase Update moves the
 * note toward the player with rising speed until it is within 0.1 units.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    public class Item_Note : MonoBehaviour
    {
        [SerializeField] protected AudioClip scrollSound = null;

        private Item_Master itemMaster = null;
        /// <summary>
        /// Flight speed in units per second; it starts at 7 and grows by 20 each second, so after
        /// one second of flight it is 27.
        /// </summary>
        private float curSpeed;
        private const float distanceToDestroy = 0.1f;
        private const float moveDelay = 0.6f;
        private bool notePickedUp;
        private bool circleMove;
        /// <summary>
        /// Angle in radians on the circle; it advances 6 radians per second.
        /// </summary>
        private float timeCounter;
        private const float circleSpeed = 6f;
        private const float circleHeight = 0.5f;
        private const float circleWidth = 0.5f;
        private SpriteRenderer noteSprite;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            ResetNote();
            itemMaster.EventPickUpItem += PickUpItem;
        }

        private void OnDisable()
        {
            itemMaster.EventPickUpItem -= PickUpItem;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            noteSprite = GetComponentInChildren<SpriteRenderer>();
        }

        private void ResetNote()
        {
            notePickedUp = false;
            timeCounter = 0.0f;
            // Reset here so a reused note starts its flight slow again.
            curSpeed = 7f;

            // Places the note one frame's angle into the circle; with a 0.016 s frame the angle is
            // 0.096, so it lands near (0.50, 0.05).
            MoveNoteToInitialPosition();
        }

        private void PickUpItem()
        {
            Singleton<SoundManager>.Instance.PlaySingle(scrollSound, -30);
            itemMaster.CallEventStopAnimations();
            circleMove = true;
            StartCoroutine(StartMove());
        }

        private IEnumerator StartMove()
        {
            yield return new WaitForSeconds(moveDelay);
            notePickedUp = true;
            circleMove = false;

            // Tween length is the distance to the player divided by the player's speed.
            var tweenTime = Vector3.Distance(transform.position, MasterSingleton<Player_Master>.Instance.transform.position) / MasterSingleton<Player_Master>.Instance.Speed;
            // The scale tween and the fade start after short delays, so the note shrinks and fades
            // during its flight.
            transform.DOBlendableScaleBy(new Vector3(-1f, -1f, 0), tweenTime).SetEase(Ease.InSine).SetDelay(distanceToDestroy); 
            noteSprite.DOFade(0, tweenTime).SetDelay(0.4f).SetEase(Ease.InSine);
        }

        private void MoveNoteToInitialPosition()
        {
            timeCounter += Time.deltaTime * circleSpeed;

            var x = Mathf.Cos(timeCounter) * circleWidth;
            var y = Mathf.Sin(timeCounter) * circleHeight;

            transform.localPosition = new Vector3(x, y, 0);
        }

        private void Update()
        {
            // Circling runs only during the pickup delay; StartMove switches it off when the
            // flight begins.
            if (circleMove)
            {
                timeCounter += Time.deltaTime * circleSpeed;

                var x = Mathf.Cos(timeCounter) * circleWidth;
                var y = Mathf.Sin(timeCounter) * circleHeight;

                transform.localPosition = new Vector3(x, y, 0);
            }

            if (!notePickedUp)
                return;

            curSpeed += Time.deltaTime * 20;
            // MoveTowards never steps past the player, so a large step ends exactly on the
            // player's position.
            transform.position = Vector3.MoveTowards(transform.position, MasterSingleton<Player_Master>.Instance.transform.position, curSpeed * Time.deltaTime);

            //When distance between player & note is smaller that distanceToDestroy destroy it
            if (Vector3.Distance(transform.position, MasterSingleton<Player_Master>.Instance.transform.position) < distanceToDestroy)
            {
                itemMaster.CallEventDestroyItem(0f);
            }
        }
    }
}
