/*
 * One-shot hazard that restores its saved scale and position each time it is enabled and plays
 * sound 0 when Trap_Master activates it. On player contact it deals damage, raises
 * EventDeactivateTrap, plays sound 1 and shrinks itself away with a tween.
 */
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    public class Trap_LightningBall : MonoBehaviour
    {
        // Components references
        private Trap_Master trapMaster;

        // Variables references
        private Vector3 originScale;

        private Vector3 originPosition;

        private void Awake()
        {
            SetInitialReferences();
        }

        private void OnEnable()
        {
            ResetState();

            trapMaster.EventEnterTrap += DoDamageOnEnterTrap;
            trapMaster.EventActivateTrap += PlayTrapSound;
        }

        private void OnDisable()
        {
            trapMaster.EventEnterTrap -= DoDamageOnEnterTrap;
            trapMaster.EventActivateTrap -= PlayTrapSound;
        }

        private void SetInitialReferences()
        {
            trapMaster = GetComponent<Trap_Master>();

            // Captured once in Awake so that ResetState can undo the shrink tween when the object
            // is enabled again; that tween leaves localScale at zero.
            originScale = transform.localScale;
            originPosition = transform.localPosition;
        }

        private void ResetState()
        {
            transform.localScale = originScale;
            transform.localPosition = originPosition;
        }

        private void PlayTrapSound()
        {
            trapMaster.CallEventPlayTrapSound(0);
        }

        private void DoDamageOnEnterTrap(GameObject collisionObject)
        {
            if (!collisionObject.CompareTag(MasterSingleton<Player_Master>.Instance.gameObject.tag))
                return;

            trapMaster.CallEventDoDamage();
            trapMaster.CallEventDeactivateTrap();
            trapMaster.CallEventPlayTrapSound(1);

            ShowDestroyEffect();
        }

        private void ShowDestroyEffect()
        {
            // A 0.2 s punch (vibrato 10, elasticity 1) runs first, then a 0.2 s bounce down to
            // zero scale, so the ball vanishes about 0.4 s after the hit.
            transform
                .DOPunchScale(new Vector3(1.1f, 1.1f, 1f), 0.2f, 10, 1f)
                .OnComplete(() => 
                {
                    transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.OutBounce);
                });
        }
    }
}
