/*
 * Picks a gold amount and coin sprite for a gold pickup and, on pickup, credits the player. A
 * one-entry minAmountForSprite array marks tutorial gold: its single entry is the fixed amount and
 * the sprite is left as placed. Otherwise OnEnable asks the spawn settings for a price each time
 * the object is enabled and picks the sprite whose threshold fits it. Pickup scales the amount by
 * the first Greed buff and destroys the item at once.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Item_Master))]
    public class Item_Gold : MonoBehaviour
    {
        [SerializeField] protected Sprite[] goldSprites = null;
        [SerializeField] protected int[] minAmountForSprite = null;

        private Item_Master itemMaster = null;
        private SpriteRenderer spriteRenderer = null;
        private int goldAmount = 0;

        private void Awake()
        {
            // Only an empty threshold array is reported here; sprite lookup later needs at least
            // one threshold.
            if (minAmountForSprite.Length == 0)
            {
                Debug.LogError("goldSprites doesn't set on " + gameObject.name + ".");
            }

            SetInitialReferences();
            // Tutorial gold takes its fixed amount once in Awake, so OnEnable must skip the price
            // lookup that would overwrite it.
            if (IsTutorialGold())
            {
                goldAmount = GetTutorialGoldAmount();
            }
        }

        private void OnEnable()
        {
            if (!IsTutorialGold())
            {
                UpdateGoldAmount();
                UpdateGoldSprite();
            }

            itemMaster.EventPickUpItem += PickUpGold;
        }

        private void OnDisable()
        {
            itemMaster.EventPickUpItem -= PickUpGold;
        }

        private void SetInitialReferences()
        {
            itemMaster = GetComponent<Item_Master>();
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        private void UpdateGoldAmount()
        {
            goldAmount = Settings.spawnSettings.GetCoinPrice();
        }

        private void UpdateGoldSprite()
        {
            // Takes the largest threshold not above goldAmount, or the smallest threshold if all
            // are above it, and uses its position as the sprite index; with {1, 10, 50} and 25
            // gold this gives 10, index 1, and with 0 gold it gives 1, index 0.
            var index = Array.IndexOf(minAmountForSprite, minAmountForSprite.Where(x => x <= goldAmount).DefaultIfEmpty(minAmountForSprite.Min()).Max());
            spriteRenderer.sprite = goldSprites[index];
        }

        private void PickUpGold()
        {
            var curGoldAmount = goldAmount;
            var greedBuff = MasterSingleton<Player_Master>.Instance.Bonuses.FirstOrDefault(b => b.buffType == BuffTypes.Greed);
            if (greedBuff != null)
            {
                // For example 10 gold with a Greed value of 1.5 credits 15.
                curGoldAmount = Mathf.RoundToInt(curGoldAmount * greedBuff.value);
            }
            MasterSingleton<Inventory_Master>.Instance.CallEventIncreaseGold(curGoldAmount);

            itemMaster.CallEventDestroyItem(0f);
        }

        private bool IsTutorialGold()
        {
            return minAmountForSprite.Length == 1;
        }

        private int GetTutorialGoldAmount()
        {
            return minAmountForSprite[0];
        }
		
		private void OnValidate()
		{
			if (goldSprites == null)
			{
				return;
			}

			if (goldSprites.Length != minAmountForSprite.Length)
			{
				// Keeps one threshold per sprite in the editor; Array.Resize keeps existing
				// entries and fills new ones with zero.
				Array.Resize(ref minAmountForSprite, goldSprites.Length);
			}
		}
    }
}
