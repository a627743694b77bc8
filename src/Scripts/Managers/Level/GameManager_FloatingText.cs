/*
 * Shows short animated labels when the game manager asks. Each request spawns the floating-text
 * prefab under the given parent and copies colour, size and text into it. The label is then added
 * to a list, earlier labels on the same parent are pushed aside, and a pop, drift and fade
 * animation runs that ends by recycling the object.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using DG.Tweening.Plugins;
using UnityEngine.UI;

#pragma warning disable 0067

#endregion

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class GameManager_FloatingText : MonoBehaviour
    {
        /// <summary>
        /// Labels shown so far; inactive ones are pruned when the next label arrives.
        /// </summary>
        private List<FloatingTextRefs> floatingTexts;

        private void OnEnable()
        {
            MasterSingleton<GameManager_Master>.Instance.EventShowFloatingText += ShowFloatingText;
        }

        private void OnDisable()
        {
            if (MasterSingleton<GameManager_Master>.Instance == null)
                return;

            MasterSingleton<GameManager_Master>.Instance.EventShowFloatingText -= ShowFloatingText;
        }

        private void Start()
        {
            floatingTexts = new List<FloatingTextRefs>();
        }

        private void ShowFloatingText(FloatingText floatingText)
        {
            var textObject = SpawnFloatingText(floatingText);
            FloatingTextRefs textRefs = SetupFloatingText(textObject, floatingText);

            // Stored before the nudge step, which reads each entry's move direction.
            textRefs.floatingText = floatingText;

            floatingTexts.Add(textRefs);

            // The nudge reads textScale only from older entries, whose own animation calls already
            // set it, so it can run before this label's animation.
            SpeedUpPreviousFloatingText(textRefs);
            AnimateFloatingText(textRefs, floatingText);
        }

        private GameObject SpawnFloatingText(FloatingText floatingText)
        {
            GameObject prefab = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.FloatingText);

            var spawnedObject = prefab.Spawn(floatingText.parentTransform, floatingText.spawnOffset);
            spawnedObject.transform.localScale = prefab.transform.localScale;

            return spawnedObject;
        }

        private FloatingTextRefs SetupFloatingText(GameObject textObject, FloatingText floatingText)
        {
            FloatingTextRefs floatingTextRefs = textObject.GetComponent<FloatingTextRefs>();

            floatingTextRefs.text.color = floatingText.color;

            floatingTextRefs.text.fontSize = floatingText.fontSize;

            floatingTextRefs.text.text = floatingText.text;


            return floatingTextRefs;
        }

        private void AnimateFloatingText(FloatingTextRefs floatingTextRefs, FloatingText floatingText)
        {
            float duration = floatingText.duration;
            float moveDistance = floatingText.moveDistance;

            var textObject = floatingTextRefs.gameObject;

            if (floatingText.moveDirection == FloatingText.Direction.Bottom)
                moveDistance = -moveDistance;


            // Keeps the prefab-level scale for the nudge distance before the label is doubled for
            // the pop.
            floatingTextRefs.textScale = textObject.transform.localScale.x;
            textObject.transform.localScale *= 2;

            // SetUpdate(true) makes a tween ignore Time.timeScale, but the shrink and fade tweens
            // don't set it. Example at normal time scale, with duration 1.5 and hideDelay 0.5: the
            // punch lasts 0.25 s, the shrink runs from 0.75 to 1.85, the move from 0.5 to 2.0 and
            // the fade from 1.25 to 1.75.
            textObject.transform
                .DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), floatingText.hideDelay / 2, 10, 1).SetUpdate(true)
                .SetEase(Ease.InExpo)
                .OnComplete(() =>
                {
                    textObject.transform.DOScale(0, duration - 0.4f).SetDelay(floatingText.hideDelay);
                });
            
            DOTween.Sequence()
                .Insert(0, textObject.transform.DOBlendableLocalMoveBy(new Vector3(0, moveDistance, 0),
                    duration)).SetUpdate(true).SetEase(Ease.InExpo).SetDelay(floatingText.hideDelay).SetRelative();

            // The completion of this sideways drift is what recycles the label.
            textObject.transform
                .DOLocalMoveX(-5, duration)
                .SetUpdate(true)
                .SetEase(Ease.OutCubic)
                .SetDelay(floatingText.hideDelay)
                .OnComplete(() => { textObject.Recycle(); }).SetRelative();
            
            floatingTextRefs.text.DOFade(0, duration / 3.0f)
                .SetDelay(floatingText.hideDelay + duration / 2.0f);
        }


        private void SpeedUpPreviousFloatingText(FloatingTextRefs floatingTextRefs)
        {
            // Drops labels that were already recycled, which are inactive, before comparing
            // positions.
            floatingTexts.RemoveAll(t => !t.gameObject.activeInHierarchy);

            List<FloatingTextRefs> filteredTexts = floatingTexts
                .Where(t => t.rectTransform.parent == floatingTextRefs.rectTransform.parent).ToList();

            // Walks pairs from newest to oldest. When two neighbouring labels are within 300 world
            // units, the older one is pushed 50 times its recorded scale in its own direction over
            // 0.3 s, blending with its ongoing move.
            for (var i = filteredTexts.Count - 1; i >= 0; i--)
            {
                if (i == 0)
                    break;

                float distance = Vector3.Distance(filteredTexts[i].transform.position,
                    filteredTexts[i - 1].transform.position);

                float textScale = filteredTexts[i - 1].textScale;
                float moveDistance = 50 * textScale;

                if (filteredTexts[i - 1].floatingText.moveDirection == FloatingText.Direction.Bottom)
                    moveDistance = -moveDistance;


                if (distance < 300)
                {
                    Vector3 animationPosition = new Vector3(0, moveDistance, 0);

                    filteredTexts[i - 1].transform.DOBlendableLocalMoveBy(animationPosition, 0.3f);
                }
            }
        }
    }
}
