/*
 * Builds the in-level potion bar from parallel arrays of item IDs and amounts passed with the fill
 * event. It recreates one slot per saved bar length, lays the bar out on the left edge, right edge
 * or bottom by the saved position, then fills the slots in index order. The bar's canvas group
 * stays at alpha 0 until a fill succeeds; an exception during filling is logged and hides the bar
 * instead. The bar is not shown at all when the prepare window is hidden in settings or the
 * current episode index is 0. Changing the dropdown saves the position and re-runs the layout
 * through an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    public class GameManager_Potions : MonoBehaviour {

        /// <summary>
        /// Instantiated once for each slot of the saved bar length.
        /// </summary>
        [SerializeField] protected PotionBarSlot PotionBarSlotPrefab = null;

        /// <summary>
        /// Filled by SpawnPotionSlots; UsePotionInSlot reads from it by index, and
        /// UpdatePotionBarPosition uses its count to size the panel.
        /// </summary>
        [HideInInspector] public List<PotionBarSlot> slots;

        private PotionBarRefs potionBarRefs;

        private const float cooldownTextAlpha = 0.8f;
        private const float cooldownImageAlpha = 0.7f;
        private const float slotHeight = 150f;
        /// <summary>
        /// Applied only after a successful fill, so a failed or skipped fill leaves the bar
        /// invisible.
        /// </summary>
        private const float potionBarAlpha = 0.9f;

        private void OnEnable() {
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventFillPotionBar += FillPotionBar;
            MasterSingleton<GameManager_Master>.Instance.EventPotionBarPositionChanged += UpdatePotionBarPosition;
            MasterSingleton<GameManager_Master>.Instance.EventUsePotionInSlot += UsePotionInSlot;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventFillPotionBar -= FillPotionBar;
            MasterSingleton<GameManager_Master>.Instance.EventPotionBarPositionChanged -= UpdatePotionBarPosition;
            MasterSingleton<GameManager_Master>.Instance.EventUsePotionInSlot -= UsePotionInSlot;
        }

        private void SetInitialReferences() {
            // A new list and alpha 0 on each enable, so nothing is visible until FillPotionBar
            // runs.
            slots = new List<PotionBarSlot>();
            potionBarRefs = SceneReferences.GetReference<PotionBarRefs>();
            potionBarRefs.potionBarCanvasGroup.alpha = 0;
        }

        private void FillPotionBar(int[] items, int[] amount) {
            if (HidePotionBar()) {
                potionBarRefs.potionBar.gameObject.SetActive(false);
                return;
            }

            potionBarRefs.potionBarCanvasGroup.gameObject.SetActive(true);
            try {
                // A stored length of 0 is treated as unset and replaced with the start length
                // before any slots are made.
                if (GameState.saveData.potionBarLength == 0) {
                    GameState.saveData.potionBarLength = SaveData.StartPotionBarLength;
                }

                SpawnPotionSlots();
                UpdatePotionBarPosition();
                // Copies item and amount pairs in order and stops at the bar length. Example: 5
                // items with a length of 3 fill slots 0 to 2 and ignore the rest; fewer items than
                // slots leave the remaining slots empty. A short amount array throws, and the
                // catch below hides the bar.
                for (int i = 0; i < items.Length; i++) {
                    if (i == GameState.saveData.potionBarLength) {
                        break;
                    }
                    slots[i].AddPotionIntoSlot(items[i], amount[i]);
                    slots[i].UpdateSlotState();
                }

                potionBarRefs.potionBarCanvasGroup.alpha = potionBarAlpha;
            }
            catch (Exception e) {
                Debug.LogError(string.Format("Error while filling potion bar - {0}", e));
                potionBarRefs.potionBarCanvasGroup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True means hide.
        /// </summary>
        private bool HidePotionBar() {
            return Settings.gameSettings.hidePrepareWindow || GameState.currentEpisodeIndex == 0;
        }

        /// <summary>
        /// Public for the position dropdown; the value is stored as-is and read by the switch in
        /// UpdatePotionBarPosition.
        /// </summary>
        public void OnDropDownValueChanged(int value) {
            GameState.saveData.potionBarPosition = value;
            MasterSingleton<GameManager_Master>.Instance.CallEventPotionBarPositionChanged();
        }

        /// <summary>
        /// The panel's long side is (cell size + spacing) times the slot count. Example: 4 slots
        /// with a cell height of 150 and spacing of 10 give a side panel 640 high.
        /// </summary>
        private void UpdatePotionBarPosition() {
            float sideAnchorY = 0.5f;
            float bottomAnchorX = 0.3f;

            RectTransform positionPanel = potionBarRefs.potionBar;
            GridLayoutGroup barLayoutGroup = potionBarRefs.GetComponent<GridLayoutGroup>();
            // 0 is left, 1 is right and 2 is bottom; any other value leaves the current layout
            // unchanged.
            switch (GameState.saveData.potionBarPosition) {
                case 0:
                    //Left side
                    positionPanel.anchorMin = new Vector2(0, sideAnchorY);
                    positionPanel.anchorMax = new Vector2(0, sideAnchorY);
                    positionPanel.pivot = new Vector2(0, sideAnchorY);
                    positionPanel.sizeDelta = new Vector2(barLayoutGroup.cellSize.x, (barLayoutGroup.cellSize.y + barLayoutGroup.spacing.y) * slots.Count);
                    positionPanel.anchoredPosition = new Vector2(80, 0);
                    // Side bars fill vertically in fixed columns; the bottom bar below fills
                    // horizontally in fixed rows.
                    barLayoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                    barLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    break;
                case 1:
                    //Right side
                    positionPanel.anchorMin = new Vector2(1, sideAnchorY);
                    positionPanel.anchorMax = new Vector2(1, sideAnchorY);
                    positionPanel.pivot = new Vector2(1, sideAnchorY);
                    positionPanel.sizeDelta = new Vector2(barLayoutGroup.cellSize.x, (barLayoutGroup.cellSize.y + barLayoutGroup.spacing.y) * slots.Count);
                    positionPanel.anchoredPosition = new Vector2(-20, 0);
                    barLayoutGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                    barLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    break;
                case 2:
                    //Bottom
                    positionPanel.anchorMin = new Vector2(bottomAnchorX, 0);
                    positionPanel.anchorMax = new Vector2(bottomAnchorX, 0);
                    positionPanel.pivot = new Vector2(bottomAnchorX, 0);
                    positionPanel.sizeDelta = new Vector2((barLayoutGroup.cellSize.x + barLayoutGroup.spacing.x) * slots.Count, barLayoutGroup.cellSize.y);
                    positionPanel.anchoredPosition = new Vector2(0, 30);
                    barLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
                    barLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    break;
            }
        }

        private void SpawnPotionSlots() {
            // Removes the existing child objects under the bar before new slots are instantiated
            // there.
            potionBarRefs.potionBar.DestroyChildren();


            // Each new slot starts empty, refreshes its state and hides its remove button.
            for (int i = 0; i < GameState.saveData.potionBarLength; i++) {
                PotionBarSlot slot = Instantiate(PotionBarSlotPrefab, potionBarRefs.potionBar);
                slots.Add(slot);
                slots[i].AddEmptyItemIntoSlot();
                slots[i].UpdateSlotState();
                slots[i].ShowRemoveButton(false);
            }
        }

        private void UsePotionInSlot(int slotIndex) {
            // Indices at or past the slot count are ignored.
            if (slotIndex < slots.Count) {
                slots[slotIndex].UsePotionInSlot();
            }
        }

        private int GetPotionAmount() {
            // Total amount across all slots.
            return slots.Sum(t => t.amount);
        }
    }
}
