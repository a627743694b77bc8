/*
 * Computes final player stat values for other components, reached through the Player_Master
 * calculate-attribute events. A stat starts from its base value plus an item bonus taken from
 * Player_Master.ItemBonuses. The sum is then raised by a percentage buff bonus and multiplied by a
 * modifier percentage, both taken from the first Player_Master entries whose buff type is in the
 * requested set.
 */
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Attributes : MonoBehaviour
    {
        void OnEnable()
        {
            MasterSingleton<Player_Master>.Instance.EventCalculatePlayerAttribute +=
                CalculatePlayerAttribute;
            MasterSingleton<Player_Master>.Instance.EventCalculatePlayerAttributes +=
                CalculatePlayerAttributes;
        }

        void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
            {
                return;
            }
            MasterSingleton<Player_Master>.Instance.EventCalculatePlayerAttribute -=
                CalculatePlayerAttribute;
            MasterSingleton<Player_Master>.Instance.EventCalculatePlayerAttributes -=
                CalculatePlayerAttributes;
        }

        void CalculatePlayerAttribute(out float attribute, float baseAttribute,
            ItemFeatureTypes itemFeatureType, BuffTypes buffType)
        {
            // Wraps the single buff type in an array so that both event shapes share one
            // calculation.
            CalculatePlayerAttributes(out attribute, baseAttribute, itemFeatureType, new[] { buffType });
        }

        void CalculatePlayerAttributes(out float attribute, float baseAttribute,
            ItemFeatureTypes itemFeatureType, BuffTypes[] buffTypes)
        {
            float percentageItemBonus = 0f;
            float itemBonus = 0f;
            if (MasterSingleton<Player_Master>.Instance.ItemBonuses.Keys.Contains(itemFeatureType))
            {
                // Health and attack strength item bonuses are flat amounts, while every other
                // feature is a percentage of the base value.
                if (itemFeatureType == ItemFeatureTypes.AdditionalHealth ||
                    itemFeatureType == ItemFeatureTypes.AttackStrength)
                {
                    itemBonus += MasterSingleton<Player_Master>.Instance.ItemBonuses[itemFeatureType];
                }
                else
                {
                    percentageItemBonus =
                        MasterSingleton<Player_Master>.Instance.ItemBonuses[itemFeatureType];
                }
            }
            // Example: crit base 1 with a 50% item bonus gives itemBonus 0.5. Flat features leave
            // the percentage at 0, so this line adds nothing for them.
            itemBonus += baseAttribute * (percentageItemBonus / 100f);

            var baseAndItemAttribute = baseAttribute + itemBonus;

            // Uses only the first matching bonus; with no match, FirstOrDefault yields 0 and the
            // factor becomes 0.
            var percentageBuffBonus = MasterSingleton<Player_Master>.Instance.Bonuses
                                          .Where(bonus => buffTypes.Contains(bonus.buffType))
                                          .Select(bonus => bonus.DynamicValue).FirstOrDefault() / 100f;
            
            var percentageBuffMultiplier = 1f + MasterSingleton<Player_Master>.Instance.Modifiers
                .Where(modifier => buffTypes.Contains(modifier.buffType))
                .Select(modifier => modifier.value).FirstOrDefault() / 100f;

            // Example: base 10 plus a flat item bonus of 5 gives 15. A 20% buff bonus raises it to
            // 18, and a 10% modifier makes the result 19.8.
            attribute =
                (baseAndItemAttribute + (baseAndItemAttribute * percentageBuffBonus)) *
                percentageBuffMultiplier;
        }
    }
}
