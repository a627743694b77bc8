/*
 * Describes one timed or valued player buff, built from a duration, from a pair of values, or from
 * an item's data. The Dynamic properties scale the raw numbers by the player's item bonuses, read
 * each time they are accessed. Color and Sprite look up how the buff is shown, using the game
 * settings and the sprite library.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    public class PlayerBuff
    {
        public BuffTypes buffType;
        public float duration;
        public float value;
        public float value2;
        public bool realTime;
        public PrefabNames effectPrefab = PrefabNames.None;

        public bool showUIEffects;

        public float DynamicDuration
        {
            get
            {
                // The bonus is a percentage added to 1, so a PotionDuration bonus of 20 turns a
                // 10-second duration into 12. Without that bonus the duration is returned
                // unchanged.
                float multiplier = 1f;
                if (MasterSingleton<Player_Master>.Instance.ItemBonuses.Keys.Contains(ItemFeatureTypes.PotionDuration))
                {
                    multiplier += MasterSingleton<Player_Master>.Instance.ItemBonuses[ItemFeatureTypes.PotionDuration] / 100f;
                }
                return duration * multiplier;
            }
        }

        public float DynamicValue
        {
            get
            {
                float multiplier = 1f;
                if (MasterSingleton<Player_Master>.Instance.ItemBonuses.Keys.Contains(ItemFeatureTypes.PotionStrength))
                {
                    multiplier += MasterSingleton<Player_Master>.Instance.ItemBonuses[ItemFeatureTypes.PotionStrength] / 100f;
                }
                return value * multiplier;
            }
        }

        /// <summary>
        /// Uses the PotionStrength bonus in the same way as DynamicValue, so a bonus of 50 turns a
        /// value2 of 4 into 6.
        /// </summary>
        public float DynamicValue2
        {
            get
            {
                float multiplier = 1f;
                if (MasterSingleton<Player_Master>.Instance.ItemBonuses.Keys.Contains(ItemFeatureTypes.PotionStrength))
                {
                    multiplier += MasterSingleton<Player_Master>.Instance.ItemBonuses[ItemFeatureTypes.PotionStrength] / 100f;
                }
                return value2 * multiplier;
            }
        }

        public Color Color
        {
            get
            {
                // The first entry matching the buff type wins; if there is none, white is
                // returned.
                var buffColor = Settings.gameSettings.buffColors.FirstOrDefault(b => b.buffType == buffType);
                return (buffColor == null) ? Color.white : buffColor.color;
            }
        }

        public Sprite Sprite => Settings.spriteLibrary.GetBuffSprite(buffType);

        /// <summary>
        /// Duration-only form, in which value and value2 stay 0. Every constructor turns on UI
        /// effects.
        /// </summary>
        public PlayerBuff(BuffTypes buffType, float duration)
        {
            this.buffType = buffType;
            this.duration = duration;
            this.showUIEffects = true;
        }

        public PlayerBuff(BuffTypes buffType, float value, float value2)
        {
            this.buffType = buffType;
            this.value = value;
            this.value2 = value2;
            this.showUIEffects = true;
        }

        /// <summary>
        /// Copies the duration, both values and the realTime flag from the stacked item's data.
        /// </summary>
        public PlayerBuff(BuffTypes buffType, Item_Data itemData)
        {
            this.buffType = buffType;
            duration = itemData.itemStack.item.usingTime;
			value = itemData.itemStack.item.value;
			value2 = itemData.itemStack.item.value2;
            realTime = itemData.itemStack.item.realTime;
            showUIEffects = true;

        }
    }
}
