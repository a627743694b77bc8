using System;
using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// A reward of the daily reward or the fortune wheel: gold, crystals, courage or one random item.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardTypes rewardType;
        public int amount = 1;
        public Sprite sprite;
        public float spriteScale = 1f;

        [Tooltip("Kind and level of the random item of an Items reward")]
        public ItemTypes randomItemType = ItemTypes.Potion;
        public int randomItemLevel = 1;

        private int pickedItemID;

        /// <summary>
        /// The item of an Items reward: picked once, so the item shown is the item given.
        /// </summary>
        public int randomItemID
        {
            get
            {
                if (pickedItemID <= 0)
                {
                    var item = ItemsDatabase.FetchRandomItemByLevel(randomItemType, randomItemLevel);
                    pickedItemID = item != null ? item.id : 0;
                }

                return pickedItemID;
            }
        }
    }
}
