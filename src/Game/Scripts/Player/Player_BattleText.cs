/*
 * Shows floating combat text for the player, built from BattleText requests sent through the
 * Player_Master show-battle-text event or generated from newly added buffs. Each request spawns a
 * pooled prefab and fills its TextMeshPro text, icon, color and size. It then scales the prefab to
 * the camera zoom and animates it with DOTween until it is recycled. Live texts are tracked in a
 * list so that each new one nudges earlier overlapping texts upward.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_BattleText : MonoBehaviour
    {
        /// <summary>
        /// Texts in spawn order, oldest first. Recycled ones are pruned before each spacing pass.
        /// </summary>
        private List<BattleTextRefs> battleTexts;
        private readonly Vector3 spawnOffset = new Vector3(0f, 1f, 0f);
        /// <summary>
        /// Orthographic camera size at which a prefab's own scale is used as-is.
        /// </summary>
        private const float originCameraSize = 10f;

        private Camera mainCamera;
        private Camera backgroundCamera;

        void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<Player_Master>.Instance.EventShowBattleText += ShowBattleText;
            MasterSingleton<Player_Master>.Instance.EventAddPlayerBuff += ShowBuffBattleText;
        }

        void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
            {
                return;
            }
            MasterSingleton<Player_Master>.Instance.EventShowBattleText -= ShowBattleText;
            MasterSingleton<Player_Master>.Instance.EventAddPlayerBuff -= ShowBuffBattleText;
        }

        void SetInitialReferences()
        {
            battleTexts = new List<BattleTextRefs>();
            mainCamera = Camera.main;
            backgroundCamera = SceneReferences.GetReference<CamerasRefs>().backgroundCamera;
        }

        void ShowBuffBattleText(PlayerBuff playerBuff)
        {
            // Buffs flagged to show no UI effects produce no text.
            if (!playerBuff.showUIEffects)
            {
                return;
            }
            var battleText = new BattleText(playerBuff.buffType);
            ShowBattleText(battleText);
        }

        void ShowBattleText(BattleText battleText)
        {
            // Requests with empty text are dropped, so no object is spawned.
            if (!NeedShowBattleText(battleText))
            {
                return;
            }
            var spawnedObject = SpawnBattleText(battleText);
            var battleTextRefs = SetupBattleText(spawnedObject, battleText);
            // Added before the spacing pass, so the new text is the last entry and pushes the
            // previous one.
            this.battleTexts.Add(battleTextRefs);
            SpeedUpPreviousBattleText();
            AnimateBattleText(battleTextRefs, battleText);
        }

        bool NeedShowBattleText(BattleText battleText)
        {
            return battleText.text != string.Empty;
        }

        GameObject SpawnBattleText(BattleText battleText)
        {
            var prefabBattleText = MasterSingleton<PrefabContainer>.Instance
                                                                   .GetPrefab(PrefabNames.BattleText);
            // Texts are parented under the background camera's parent and placed at the requested
            // position.
            var parentTransform = backgroundCamera.transform.parent;
            var spawnedObject = prefabBattleText.Spawn(parentTransform, battleText.spawnPosition);
            // Pooled objects are reset to the prefab scale because AnimateBattleText changes their
            // scale.
            spawnedObject.transform.localScale = prefabBattleText.transform.localScale;
            return spawnedObject;
        }

        BattleTextRefs SetupBattleText(GameObject battleTextObject, BattleText battleText)
        {
            var textRefs = battleTextObject.GetComponent<BattleTextRefs>();
            textRefs.BattleText.color = battleText.color;
            textRefs.BattleText.fontSize = battleText.fontSize;
            textRefs.Icon.sprite = battleText.icon;
            textRefs.Icon.enabled = battleText.icon != null;
            textRefs.Icon.color = battleText.color;
            string textToSet = battleText.text;
            // An index of -1 or below means no inline sprite. Otherwise a TextMeshPro sprite tag
            // is appended after the text.
            if (battleText.inlineSpriteIndex > -1)
            {
                textToSet += $" <sprite={battleText.inlineSpriteIndex}>";
            }
            textRefs.BattleText.text = textToSet;
            // A zero spawn position means none was given, so the text is placed just above the
            // player.
            if (battleText.spawnPosition == Vector3.zero)
            {
                battleTextObject.transform.position = MasterSingleton<Player_Master>.Instance.transform
                                                                                     .position +
                                                      spawnOffset;
            }

            // Example: orthographic size 15 with scale 1 gives ratio 1.5, so the text grows 1.5×.
            // At ratio 0.8 or below the scale is left unchanged.
            var cameraScaleRatio = mainCamera.orthographicSize * battleTextObject.transform.localScale.x /
                                   originCameraSize;
            if (cameraScaleRatio > 0.8f)
            {
                battleTextObject.transform.localScale *= cameraScaleRatio;
            }

            return textRefs;
        }

        void AnimateBattleText(BattleTextRefs battleTextRefs, BattleText battleText)
        {
            var battleTextObject = battleTextRefs.gameObject;

            float duration = battleText.duration;
            float heightScale = battleText.textFlyHeight;
            if (battleText.battleTextDirection == BattleText.Direction.Bottom)
            {
                heightScale = -heightScale;
            }
            // Remembers the scale before the 2× pop so that the spacing pass uses the settled
            // size.
            battleTextRefs.textScale = battleTextObject.transform.localScale.x;
            battleTextObject.transform.localScale *= 2f;
            // Punches the scale for 0.4 s, then shrinks it to zero over the rest of the duration.
            battleTextObject.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f).OnComplete(() =>
            {
                battleTextObject.transform.DOScale(0f, duration - 0.4f).SetEase(DG.Tweening.Ease.InExpo);
            });
            DOTween.Sequence()
                   .Insert(0f,
                            battleTextObject.transform.DOBlendableLocalMoveBy(new Vector3(0f, heightScale, 0f),
                                duration))
                   .SetEase(DG.Tweening.Ease.InExpo)
                   .SetRelative();
            // The leftward drift sets the overall lifetime, and its completion returns the object
            // to the pool.
            battleTextObject.transform.DOLocalMoveX(-5f, duration).SetRelative(true).SetEase(Ease.OutCubic)
                            .OnComplete(() =>
                            {
                                battleTextObject.Recycle();
                            });

            // Fades over the final third of the duration: with a duration of 1.5 s, the fade runs
            // from 1.0 s to 1.5 s.
            battleTextRefs.BattleText.DOFade(0f, duration / 3f).SetDelay(duration - duration / 3f);
            battleTextRefs.Icon.DOFade(0f, duration / 3f).SetDelay(duration - duration / 3f);
        }

        void SpeedUpPreviousBattleText()
        {
            // Drops texts that have already been recycled, so only visible ones are spaced.
            battleTexts.RemoveAll(t => t.gameObject.activeInHierarchy == false);
            // Walks from newest to oldest and compares each text with the one before it. Index 0
            // has no predecessor, so the loop stops there.
            for (int i = battleTexts.Count - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    break;
                }
                var distanceBetweenText = Vector3.Distance(battleTexts[i].transform.position,
                    battleTexts[i - 1].transform.position);
                var textScale = battleTexts[i - 1].textScale;
                // Example: older text scale 0.5 gives a 0.6 shift, doubled to 1.2 when the newer
                // text shows an icon.
                var heightShift = 1.2f * textScale;
                // Only texts closer than 4 units apart are pushed, and the push is blended so that
                // it adds to the text's running move tween.
                if (distanceBetweenText < 4f)
                {
                    var iconToObjectOffset = battleTexts[i].Icon.enabled ? heightShift * 2f : heightShift;
                    Vector3 textMovementDirection = new Vector3(0f, iconToObjectOffset, 0f);
                    battleTexts[i - 1].transform
                                    .DOBlendableLocalMoveBy(textMovementDirection, 0.3f);
                }
            }
        }
    }
}
