/*
 * Keeps one stack of a single potion in a potion bar slot and shows its count and cooldown. Awake
 * caches the slot's refs and Item_Master, and wires the slot's Button to OnSlotClicked, which
 * looks up this slot's index in GameManager_Potions and raises CallEventUsePotionInSlot with it
 * while the game is playing. UsePotionInSlot fires the potion's Item_Master use event, shows the
 * action bar, takes one from the slot and the inventory, and runs the Cooldown coroutine.
 * UpdateSlotState redraws the count, overlay and timer, and LateUpdate calls it whenever amount
 * was changed from outside.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    /// <summary>
    /// One slot of the potion bar (in the prepare window and during the run): a stack of one potion.
    /// Its potion lives on the Item_Master/Item_Data in its children, so using the slot fires the potion's own script.
    /// A click on the slot's Button asks GameManager_Master to use the potion of this slot.
    /// </summary>
    [RequireComponent(typeof(PotionBarSlotRefs))]
    public class PotionBarSlot : MonoBehaviour
    {
        [HideInInspector] public Item item;
        [HideInInspector] public int amount;
        public Button removeButton;

        private PotionBarSlotRefs slotRefs;
        private Item_Master itemMaster;
        /// <summary>
        /// Seconds of cooldown still to run; any value above zero blocks UsePotionInSlot.
        /// </summary>
        private float cooldownLeft;
        /// <summary>
        /// Full length of the current cooldown, kept only to turn cooldownLeft into a fill ratio.
        /// </summary>
        private float cooldownDuration;
        /// <summary>
        /// Amount last drawn by UpdateSlotState; starting at -1 makes the first LateUpdate always
        /// redraw, since amount is never negative there.
        /// </summary>
        private int shownAmount = -1;

        #region MonoBehaviour

        private void Awake()
        {
            SetInitialReferences();

            // The Button is optional: a slot without one can still be used through UsePotionInSlot
            // but does not react to clicks.
            var slotButton = GetComponent<Button>();
            if (slotButton != null)
            {
                slotButton.onClick.AddListener(OnSlotClicked);
            }
        }

        /// <summary>
        /// The prepare window changes amount directly (remove button): keep the count shown.
        /// </summary>
        private void LateUpdate()
        {
            // Compare with the last drawn amount so the texts are only rebuilt on frames where
            // amount changed.
            if (shownAmount != amount)
            {
                UpdateSlotState();
            }
        }

        #endregion

        #region Slot

        public void AddEmptyItemIntoSlot()
        {
            item = null;
            amount = 0;
            ShowItem(false);
            UpdateSlotState();
        }

        public void AddPotionIntoSlot(int id, int potionAmount = 1)
        {
            // Same potion stacks: a slot holding id 5 with amount 2 becomes 5 after
            // AddPotionIntoSlot(5, 3); any other id replaces both item and amount.
            if (item != null && item.id == id)
            {
                amount += potionAmount;
            }
            else
            {
                item = ItemsDatabase.FetchItemByID(id);
                amount = potionAmount;
                ShowItem(true);
                // Pass the new id to the child Item_Master, so using the slot later runs the new
                // potion's script.
                itemMaster.CallEventSetItemID(id);
            }

            UpdateSlotState();
        }

        public void ClearSlot()
        {
            AddEmptyItemIntoSlot();
            // Clearing also hides the remove button, which emptying alone leaves as it is.
            ShowRemoveButton(false);
        }

        public void ShowRemoveButton(bool show)
        {
            if (removeButton != null)
            {
                removeButton.gameObject.SetActive(show);
            }
        }

        public void UpdateSlotState()
        {
            shownAmount = amount;
            if (slotRefs.countText != null)
            {
                // The count is blank only with no item; a potion used up to zero still shows "0".
                slotRefs.countText.text = item != null ? amount.ToString() : string.Empty;
            }

            bool coolingDown = cooldownLeft > 0f;
            if (slotRefs.cooldownImage != null)
            {
                // The overlay also covers a slot whose potion ran out, fully filled (fillAmount 1)
                // because no cooldown is running.
                slotRefs.cooldownImage.gameObject.SetActive(coolingDown || (item != null && amount == 0));
                // Fill is the share of cooldown left: 2.5 s left of a 10 s cooldown gives 0.25.
                slotRefs.cooldownImage.fillAmount = coolingDown ? cooldownLeft / cooldownDuration : 1f;
            }

            if (slotRefs.cooldownText != null)
            {
                slotRefs.cooldownText.gameObject.SetActive(coolingDown);
                // Rounded up, so 0.3 s left still reads "1" until the cooldown ends.
                slotRefs.cooldownText.text = Mathf.CeilToInt(cooldownLeft).ToString();
            }
        }

        /// <summary>
        /// Drinks one potion: its script acts, the action bar shows its time, the slot and the inventory lose one,
        /// and the slot cools down for the potion's cooldown.
        /// </summary>
        public void UsePotionInSlot()
        {
            // Nothing happens for an empty slot, a used-up stack, a running cooldown or a paused
            // game.
            if (item == null || amount <= 0 || cooldownLeft > 0f || GameManager_Pause.gamePaused)
            {
                return;
            }

            // A player who is almost dead cannot drink a potion.
            if (MasterSingleton<Player_Master>.Instance != null && MasterSingleton<Player_Master>.Instance.AlmostDead)
            {
                return;
            }

            // The potion's effect fires before the count drops, while item still describes it.
            itemMaster.CallEventUseItem();

            if (item.usingTime > 0f)
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventShowActionBar(item.ActionBarIcon, item.PotionColor,
                    item.usingTime, item.realTime);
            }

            amount--;
            // The inventory loses the same potion, so slot and inventory counts stay in step.
            MasterSingleton<Inventory_Master>.Instance.CallEventRemoveItem(item.id);

            if (item.cooldown > 0)
            {
                StartCoroutine(Cooldown(item.cooldown));
            }

            UpdateSlotState();
        }

        #endregion

        #region Private

        private void SetInitialReferences()
        {
            slotRefs = GetComponent<PotionBarSlotRefs>();
            if (removeButton == null && slotRefs != null)
            {
                removeButton = slotRefs.removeButton;
            }

            // Includes inactive children and this object itself, so the Item_Master may sit on the
            // slot's own GameObject.
            itemMaster = GetComponentInChildren<Item_Master>(true);
        }

        private void ShowItem(bool show)
        {
            // When the Item_Master is on the slot itself it is never deactivated, since that would
            // hide and disable the whole slot.
            if (itemMaster.gameObject != gameObject)
            {
                itemMaster.gameObject.SetActive(show);
            }
        }

        private void OnSlotClicked()
        {
            var potions = FindObjectOfType<GameManager_Potions>();
            // IndexOf gives -1 when this slot is not in the list, and the click is then ignored.
            int slotIndex = potions != null ? potions.slots.IndexOf(this) : -1;
            if (slotIndex >= 0 && MasterSingleton<GameManager_Master>.Instance.gamePlaying)
            {
                MasterSingleton<GameManager_Master>.Instance.CallEventUsePotionInSlot(slotIndex);
            }
        }

        private IEnumerator Cooldown(float duration)
        {
            cooldownDuration = cooldownLeft = duration;
            while (cooldownLeft > 0f)
            {
                UpdateSlotState();
                // Waits one frame, then takes off scaled frame time; a 3 s cooldown at 60 fps
                // takes about 180 frames.
                yield return null;
                cooldownLeft -= Time.deltaTime;
            }

            // The last subtraction usually overshoots below zero, so it is reset to exactly zero
            // before the final redraw.
            cooldownLeft = 0f;
            UpdateSlotState();
        }

        #endregion
    }
}
