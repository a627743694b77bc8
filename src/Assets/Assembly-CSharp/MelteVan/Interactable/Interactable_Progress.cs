/*
 * Shows a pooled progress circle above the player while an interaction is being held. It fills the
 * circle over a given duration and reports progress back through Interactable_Master.
 * BeginProgress spawns the circle and starts a linear fill tween. Each tween update converts the
 * fill into a percent and reports it in steps. A full circle, an interaction end, or player damage
 * hides it. Hiding flashes red when incomplete, then fades the circle and recycles it to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    public class Interactable_Progress : MonoBehaviour
    {
        /// <summary>
        /// The circle's offset from the player's position in world units.
        /// </summary>
        [HideInInspector] public readonly Vector3 progressOffset = new Vector3(1f, 2f, -0.2f);

        public Sprite progressIcon;

        private ProgressCircleRefs progressCircleRefs;

        private int progressPercent;
        /// <summary>
        /// Minimum rise in percent between two progress reports. It is also reused as the punch
        /// vibrato when a fill fails.
        /// </summary>
        private const int progressStep = 10;

        private Interactable_Master interactableMaster;

        private const float maxProgressValue = 1;

        private Tweener flashIconTweener;
        private Tweener progressTweener;
        private Tweener flashProgressTweener;

        /// <summary>
        /// True from BeginProgress until HideProgress. It stops hide and end logic from running
        /// twice.
        /// </summary>
        private bool progressVisible;

        private void OnEnable()
        {
            SetInitialReferences();

            interactableMaster.EventBeginProgress += BeginProgress;
            interactableMaster.EventEndInteract += HideProgress;
            MasterSingleton<Player_Master>.Instance.EventTakeDamage += EndInteractByTakeDamage;
        }

        private void OnDisable()
        {
            interactableMaster.EventBeginProgress -= BeginProgress;
            interactableMaster.EventEndInteract -= HideProgress;

            if (MasterSingleton<Player_Master>.Instance != null)
                MasterSingleton<Player_Master>.Instance.EventTakeDamage -= EndInteractByTakeDamage;
        }

        private void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();

            CheckAsserts();
        }

        private void CheckAsserts()
        {
        }

        private void EndInteractByTakeDamage(int amount)
        {
            EndInteract();
        }

        private void EndInteract()
        {
            // Raising EndInteract on the master also calls HideProgress through its own
            // subscription, as well as any sibling handlers such as the obelisk's cancel.
            if (progressVisible)
                interactableMaster.CallEventEndInteract();
        }
        
        private void BeginProgress(float progressDuration)
        {
            // Killing tweens before recycling means an unfinished fade from a previous hide cannot
            // recycle the new circle through its OnComplete.
            KillTweeners();

            RecycleProgressCircle();

            SpawnProgress();

            progressPercent = 0;

            // The fill goes from 0 to 1 over progressDuration seconds. The percent is recomputed
            // on every tween update.
            progressTweener = progressCircleRefs.ProgressCircle.DOFillAmount(maxProgressValue, progressDuration).OnUpdate(UpdateProgressPercent).SetEase(Ease.Linear);
            FlashIcon();

            progressVisible = true;
        }

        private void FlashIcon()
        {
            // Compares alpha exactly with 0.3, the value the previous fade targeted. At 0.3 it
            // fades straight back to 1; from any other alpha it waits 0.5 s, then fades to 0.3.
            // Each fade lasts 0.4 s and starts the next.
            var alpha = progressCircleRefs.ProgressIcon.color.a == 0.3f ? 1 : 0.3f;

            flashIconTweener = progressCircleRefs.ProgressIcon.DOFade(alpha, 0.4f).SetDelay(alpha == 1 ? 0 : 0.5f).OnComplete(FlashIcon);
        }

        private void SpawnProgress()
        {
            var progressObject = PrefabContainer.Instance.GetPrefab(PrefabNames.InteractableProgress).Spawn();
            progressObject.transform.position = Player_Master.Instance.transform.position + progressOffset;
            progressObject.transform.localScale = Vector3.one;
            // Parenting to the interactable means the circle stays where it spawned rather than
            // following the player.
            progressObject.transform.parent = transform;
            progressCircleRefs = progressObject.GetComponent<ProgressCircleRefs>();
            progressCircleRefs.ProgressCircle.fillAmount = 0;
            // A recycled circle may still carry the red colour and zero alpha from its last
            // failure, so colour and alpha are restored here.
            progressCircleRefs.ProgressCircle.color = progressCircleRefs.originColor;
            Colors.SetAlpha(progressCircleRefs.ProgressCircle, 1);

            progressCircleRefs.ProgressIcon.color = progressCircleRefs.originColor;
            progressCircleRefs.ProgressIcon.sprite = progressIcon;
            Colors.SetAlpha(progressCircleRefs.ProgressIcon, 1);
        }

        private void HideProgress()
        {
            if (!progressVisible) return;

            // Reports the percent before it is reset to 0 below.
            interactableMaster.CallEventEndProgress(progressPercent);

            KillTweeners();
            // An incomplete fill turns red and shakes before fading. A full fill fades straight
            // away.
            if (progressPercent < 100)
            {
                progressCircleRefs.ProgressCircle.color = Color.red;
                progressCircleRefs.ProgressIcon.color = Color.red;
                flashProgressTweener = progressCircleRefs.ProgressCircle.transform.DOPunchPosition(new Vector3(0.1f, 0.1f, 0f), 0.3f, progressStep).OnComplete(() => { FadeProgressImages(0.1f); });
            }
            else
            {
                FadeProgressImages(0.1f);
            }

            progressPercent = 0;
            progressVisible = false;
        }

        private void KillTweeners()
        {
            progressTweener?.Kill();
            flashIconTweener?.Kill();
            flashProgressTweener?.Kill();
        }

        private void FadeProgressImages(float hideDuration)
        {
            flashProgressTweener = progressCircleRefs.ProgressCircle.DOFade(0, hideDuration);
            flashIconTweener = progressCircleRefs.ProgressIcon.DOFade(0, hideDuration).OnComplete(RecycleProgressCircle);
        }

        private void RecycleProgressCircle()
        {
            // Null after a recycle, so calls from both BeginProgress and the fade completion are
            // harmless.
            if (progressCircleRefs == null) return;

            progressCircleRefs.ProgressCircle.gameObject.Recycle();
            progressCircleRefs = null;
        }

        private void UpdateProgressPercent()
        {
            // An almost-dead player cancels the interaction through the normal end path.
            if (Player_Master.Instance.AlmostDead)
            {
                EndInteract();
                return;
            }

            var newPercent = (int) (progressCircleRefs.ProgressCircle.fillAmount * 100 / maxProgressValue);

            // Reports happen only after a rise of at least 10 percent, or on reaching 100. For
            // example, with the last report at 30, a fill of 0.37 gives 37 and is skipped; 0.41
            // gives 41 and is reported, and the next report then needs 51.
            if (newPercent >= progressPercent + progressStep || newPercent >= 100)
            {
                progressPercent = newPercent;
                if (newPercent > 100)
                    progressPercent = 100;

                interactableMaster.CallEventProgress(progressPercent);
            }

            // A full fill hides the circle directly, without raising EndInteract.
            if (progressCircleRefs.ProgressCircle.fillAmount >= maxProgressValue)
                HideProgress();
        }
    }
}
