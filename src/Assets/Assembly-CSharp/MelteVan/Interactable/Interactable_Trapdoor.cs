/*
 * Opens a trapdoor by sliding its panel sideways along local X, after a delay, when an interaction
 * begins. The panel's start position is captured once in Awake and restored on every enable,
 * together with its collider. When the slide completes, the sound stops and the collider is set as
 * configured. Each enable allows one opening.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    [RequireComponent(typeof(Collider2D))]
    public class Interactable_Trapdoor : MonoBehaviour
    {
        public enum DoorDirection
        {
            Left,
            Right
        }

        [SerializeField] protected AudioClip openSound;

        public DoorDirection openDirection;

        public SpriteRenderer doorPanel;

        public float timeToOpen = 1;
        /// <summary>
        /// Zero means the width is measured from the panel's renderer bounds the first time the
        /// door opens. The measured value is then kept.
        /// </summary>
        public float doorWidth;
        /// <summary>
        /// Seconds to wait after the interaction begins before the door starts moving.
        /// </summary>
        public float activationDelay;
        /// <summary>
        /// Collider state after opening; false lets objects pass through the open gap.
        /// </summary>
        public bool enableColliderAfterOpen;

        private Interactable_Master interactableMaster;

        private AudioSource audioSource;

        private Collider2D doorCollider;

        private bool doorOpened;

        private Vector3 originPosition;

        private void Awake()
        {
            SetInitialReferences();

            CheckAsserts();

            // Captured before any opening, so ResetPosition always returns to the scene's
            // placement.
            originPosition = doorPanel.transform.localPosition;
        }

        private void OnEnable()
        {
            ResetPosition();

            interactableMaster.EventBeginInteract += OpenTrapdoor;
        }

        private void OnDisable()
        {
            interactableMaster.EventBeginInteract -= OpenTrapdoor;
        }

        private void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            doorCollider = doorPanel.GetComponent<Collider2D>();
        }

        private void CheckAsserts()
        {
        }

        private void ResetPosition()
        {
            doorOpened = false;
            doorPanel.transform.localPosition = originPosition;
            doorCollider.enabled = true;
        }

        private IEnumerator OpenTrapdoorCoor()
        {
            yield return new WaitForSeconds(activationDelay);

            PlaySound();

            // Uses the longer bounds axis, converted from world size back to local units by the
            // transform's scale on that axis. For example, bounds of 3 by 0.5 with x scale 1.5
            // give a width of 2.
            if (doorWidth == 0)
                doorWidth = doorPanel.bounds.size.x > doorPanel.bounds.size.y ? doorPanel.bounds.size.x / Mathf.Abs(transform.localScale.x) : doorPanel.bounds.size.y / Mathf.Abs(transform.localScale.y);

            // Left always moves negative whatever sign was set. Right keeps the configured sign.
            if (openDirection == DoorDirection.Left)
                doorWidth = -Mathf.Abs(doorWidth);

            doorPanel.transform.DOLocalMoveX(doorWidth, timeToOpen).SetRelative().SetEase(Ease.Linear).OnComplete(DoorOpenComplete);
            doorOpened = true;
        }
        
        private void OpenTrapdoor()
        {
            if (doorOpened) return;

            // Set before the coroutine starts, so repeated interactions during the delay are
            // ignored.
            doorOpened = true;
            StartCoroutine(OpenTrapdoorCoor());
        }
        private void PlaySound()
        {
            audioSource = Singleton<SoundManager>.Instance.PlaySingle(openSound);
        }

        private void DoorOpenComplete()
        {
            Singleton<SoundManager>.Instance.StopPlay(audioSource);
            doorCollider.enabled = enableColliderAfterOpen;
        }
    }
}
