/*
 * Rebuilds the player's item bonuses whenever the inventory reports a change to worn items. For
 * every worn item, positive attack and health values are summed under their feature types, along
 * with the values in the item's two feature slots. The totals are published in itemBonuses, which
 * the master exposes as ItemBonuses. The attribute-update event is then raised so health, jump and
 * other listeners recompute from the new totals.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace MelteVan 
{

    [DisallowMultipleComponent]
    public class Player_ItemFeatures : MonoBehaviour 
    {
        [HideInInspector]
        public Dictionary<ItemFeatureTypes, float> itemBonuses;
        /// <summary>
        /// Holds running totals per feature type, rebuilt from scratch on each inventory change.
        /// </summary>
        private Dictionary<ItemFeatureTypes, float> itemFeatures;

        #region Events
        private void OnEnable()
        {
            SetInitialReferences();
             
            MasterSingleton<Inventory_Master>.Instance.EventInventoryItemChanged += UpdateItemFeatures;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Inventory_Master>.Instance != null)
                MasterSingleton<Inventory_Master>.Instance.EventInventoryItemChanged -= UpdateItemFeatures;
        }
        #endregion Events

        private void SetInitialReferences()
        {
            // Both dictionaries are created on each enable, so totals from before a disable are
            // dropped until the next inventory change.
            itemFeatures = new Dictionary<ItemFeatureTypes, float>();
            itemBonuses = new Dictionary<ItemFeatureTypes, float>();
        }

        private void UpdateItemFeatures()
        {
            itemFeatures.Clear();
            // itemBonuses is cleared too, so a null item list leaves no bonuses at all.
            itemBonuses.Clear();

            Item[] itemsOnCharacter = MasterSingleton<Inventory_Master>.Instance.ItemsOnCharacter;

            // With no worn items, bonuses stay empty but attributes are still recalculated.
            if(itemsOnCharacter == null) 
            {
                MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
                return;
            }

            foreach (var item in itemsOnCharacter)
            {
                // Only positive attack and health count. A feature slot of the same type adds to
                // the same total, so attack 5 plus an AttackStrength feature of 3 gives 8.
                if(item.attack > 0)
                {
                    if(!itemFeatures.Keys.Contains(ItemFeatureTypes.AttackStrength))
                    {
                        itemFeatures.Add(ItemFeatureTypes.AttackStrength, 0f);
                    }
                    itemFeatures[ItemFeatureTypes.AttackStrength] += item.attack;
                }
                if(item.health > 0)
                {
                    if(!itemFeatures.Keys.Contains(ItemFeatureTypes.AdditionalHealth))
                    {
                        itemFeatures.Add(ItemFeatureTypes.AdditionalHealth, 0f);
                    }
                    itemFeatures[ItemFeatureTypes.AdditionalHealth] += item.health;
                }
                // Feature slots add their value whatever its sign, unlike attack and health.
                if(item.featureType != ItemFeatureTypes.None)
                {
                    if(!itemFeatures.Keys.Contains(item.featureType))
                    {
                        itemFeatures.Add(item.featureType, 0f);
                    }
                    itemFeatures[item.featureType] += item.value;
                }
                if(item.featureType2 != ItemFeatureTypes.None)
                {
                    if(!itemFeatures.Keys.Contains(item.featureType2))
                    {
                        itemFeatures.Add(item.featureType2, 0f);
                    }
                    itemFeatures[item.featureType2] += item.value2;
                }
            }

            CalculateItemBonuses();

            MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
        }

        private void CalculateItemBonuses()
        {
            // Builds a new dictionary with one total per feature type and assigns it, so anyone
            // holding the previous itemBonuses instance keeps the old contents.
            itemBonuses = itemFeatures.GroupBy(f => f.Key).ToDictionary(f => f.Key, f => f.Sum(v => v.Value));
        }
    }
}
