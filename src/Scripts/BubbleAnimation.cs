using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    public class BubbleAnimation : MonoBehaviour
    {
        public Vector3 originScale;
        public Ease animationEase = Ease.OutBack;
        private readonly float animationDuration = .3f;
        private Tweener tweener;

        private void OnEnable()
        {
            StartAnimation();
        }

        /// <summary>
        /// Kills the tween and collapses the scale to zero so the next enable grows from zero back
        /// to originScale.
        /// </summary>
        private void OnDisable()
        {
            tweener.Kill();

            if (originScale == Vector3.zero) 
            {
                originScale = transform.localScale;
            }
            transform.localScale = Vector3.zero;
        }

        private void StartAnimation()
        {
            // A zero originScale means unset; the real scale is captured once, before any collapse
            // to zero.
            if (originScale == Vector3.zero)
            {
                originScale = transform.localScale;
            }
            tweener = transform.DOScale(originScale, animationDuration).SetEase(animationEase);
        }

    }
}
