/*
 * Shows timed progress bars in the level GUI in answer to GameManager_Master's EventShowActionBar.
 * Each request spawns a pooled bar, tints it and tweens its fill from 1 to 0 over the duration, in
 * scaled or unscaled time. At duration minus flashDuration, an endless fade loop starts on the
 * bar's images. When the fill completes, the bar is recycled and its flash tween is killed.
 * flashTweeners, keyed by bar, links the flash loop to that cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MelteVan
{
    public class GameManager_ActionBar : MonoBehaviour
    {
        /// <summary>
        /// Each bar keeps only its latest flash tween, the one made for the last image in the loop.
        /// </summary>
        private readonly Dictionary<ActionBarProgressRefs, Tweener> flashTweeners = new Dictionary<ActionBarProgressRefs, Tweener>();
        private const float actionBarAlpha = 0.9f;
        private const float minFlashAlpha = 0.2f;
        private const float flashDuration = 2;
        /// <summary>
        /// Each fade step lasts 2 / 6 ≈ 0.33 seconds, switching alpha between 0.9 and 0.2.
        /// </summary>
        private const int flashCount = 6;

        private void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowActionBar += ShowActionBar;
        }

        private void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance != null)
                MasterSingleton<GameManager_Master>.Instance.EventShowActionBar -= ShowActionBar;
        }

        private void ShowActionBar(Sprite sprite, Color color, float duration, bool isRealTime)
        {
            ActionBarProgressRefs progressRefs = SpawnActionBar().GetComponent<ActionBarProgressRefs>();
            Image[] imagesToFlash = new Image[] { progressRefs.ActionBarProgress, progressRefs.ProgressBack, progressRefs.ProgressIcon };

            SetBarIcon(progressRefs, sprite, color);

            StartProgress(progressRefs, imagesToFlash, duration, isRealTime);
        }

        private void StartProgress(ActionBarProgressRefs progressRefs, Image[] imagesToFlash, float duration, bool isRealTime)
        {
            progressRefs.ActionBarProgress.fillAmount = 1;
            // For a duration of 5, flashing starts at 3 seconds, so it fills the last 2 seconds of
            // the bar.
            float delay = duration - flashDuration;

            if (isRealTime)
            {
                // SetUpdate(true) makes the fill ignore Time.timeScale, and WaitForSecondsRealtime
                // below keeps the flash timing in the same clock.
                progressRefs.ActionBarProgress.DOFillAmount(0, duration)
                    .SetUpdate(true)
                    .SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        RecycleProgressBar(progressRefs);
                    });

                StartCoroutine(FlashActionBarCorReal(progressRefs, imagesToFlash, delay));
            }
            else
            {
                progressRefs.ActionBarProgress.DOFillAmount(0, duration).SetEase(Ease.Linear).OnComplete(() =>
                {
                    RecycleProgressBar(progressRefs);
                });

                StartCoroutine(FlashActionBarCor(progressRefs, imagesToFlash, delay));
            }
        }

        private IEnumerator FlashActionBarCor(ActionBarProgressRefs progressRefs, Image[] imagesToFlash, float delay)
        {
            yield return new WaitForSeconds(delay);

            FlashActionBar(progressRefs, imagesToFlash);
        }

        private IEnumerator FlashActionBarCorReal(ActionBarProgressRefs progressRefs, Image[] imagesToFlash, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);

            Log.DebugLog("FlashActionBar delay = {0}", delay);
            FlashActionBar(progressRefs, imagesToFlash);
        }

        private void RecycleProgressBar(ActionBarProgressRefs progressRefs)
        {
            // The bar goes back to the pool, and its flash loop is then killed and removed so it
            // stops re-scheduling itself.
            progressRefs.gameObject.Recycle();
            flashTweeners[progressRefs].Kill();
            flashTweeners.Remove(progressRefs);
        }

        private void FlashActionBar(ActionBarProgressRefs progressRefs, Image[] imagesToFlash)
        {
            // The target is chosen from the progress image's current alpha: at or below 0.2 it
            // fades up to 0.9, otherwise down to 0.2, so successive calls alternate.
            float targetAlpha = progressRefs.ActionBarProgress.color.a <= minFlashAlpha ? actionBarAlpha : minFlashAlpha;

            foreach (var image in imagesToFlash)
            {
                if (!flashTweeners.ContainsKey(progressRefs))
                {
                    flashTweeners.Add(progressRefs, null);
                }
                // Flash tweens always use unscaled time, even for bars filling in scaled time.
                flashTweeners[progressRefs] = image.DOFade(targetAlpha, flashDuration / flashCount).SetEase(Ease.Linear).SetUpdate(true);
            }

            // Finishing the last image's fade calls this method again, which loops until
            // RecycleProgressBar kills the stored tween.
            flashTweeners[progressRefs].OnComplete(() =>
            {
                FlashActionBar(progressRefs, imagesToFlash);
            });
        }

        private GameObject SpawnActionBar()
        {
            LevelGUIElementsRefs levelGUIElementsRefs = SceneReferences.GetReference<LevelGUIElementsRefs>();
            GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.ActionBarProgress);
            GameObject instance = prefab.Spawn(levelGUIElementsRefs.actionBarGroup);
            // The prefab's scale is copied onto the spawned instance after it is parented under
            // actionBarGroup.
            instance.transform.localScale = prefab.transform.localScale;

            return instance;
        }

        private void SetBarIcon(ActionBarProgressRefs progressRefs, Sprite sprite, Color color)
        {
            // The bar images use GetChangedAlpha with actionBarAlpha, the same level the flash
            // loop returns to, while the icon takes the colour unchanged.
            progressRefs.ActionBarProgress.color = color.GetChangedAlpha(actionBarAlpha);
            progressRefs.ProgressBack.color = color.GetChangedAlpha(actionBarAlpha);
            progressRefs.ProgressIcon.sprite = sprite;
            progressRefs.ProgressIcon.color = color;
        }
    }
}
