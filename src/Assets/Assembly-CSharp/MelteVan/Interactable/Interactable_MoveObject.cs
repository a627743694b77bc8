/*
 * Slides an object sideways along its local X axis the first time an interaction begins, playing a
 * sound that stops when the slide completes.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_MoveObject : MonoBehaviour
    {
        public enum DoorDirection
        {
            Left,
            Right
        }

        [SerializeField] protected AudioClip moveSound;

        public DoorDirection openDirection;

        /// <summary>
        /// The distance is in local units along X. For the Left direction it is negated in place
        /// when the move starts.
        /// </summary>
        public float moveDistance;

        public float timeToMove = 1;

        private Interactable_Master interactableMaster;

        private AudioSource audioSource;

        private bool doorOpened;

        private void OnEnable()
        {
            SetInitialReferences();

            interactableMaster.EventBeginInteract += OpenTrapdoor;
        }

        private void OnDisable()
        {
            interactableMaster.EventBeginInteract -= OpenTrapdoor;
        }

        private void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
        }

        private void OpenTrapdoor()
        {
            // doorOpened is never reset, so the object moves only once for the lifetime of this
            // component.
            if (doorOpened) return;

            PlaySound();

            // The sign flip is written back into moveDistance. For example, 2 becomes -2. The
            // one-shot guard above keeps the flip from running twice.
            if (openDirection == DoorDirection.Left)
                moveDistance = -moveDistance;

            // SetRelative makes the distance an offset from the current position rather than a
            // target coordinate.
            transform.DOLocalMoveX(moveDistance, timeToMove).SetRelative().SetEase(Ease.Linear).OnComplete(DoorOpenComplete);
            doorOpened = true;
        }

        private void PlaySound()
        {
            audioSource = Singleton<SoundManager>.Instance.PlaySingle(moveSound);
        }

        private void DoorOpenComplete()
        {
            Singleton<SoundManager>.Instance.StopPlay(audioSource);
        }
    }
}
