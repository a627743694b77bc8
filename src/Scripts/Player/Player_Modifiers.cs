/*
 * Keeps the list of modifiers added and removed through the master's events. After each change it
 * merges them into groupedModifiers, with one entry per buff type whose two values are the sums
 * over that type; the master exposes this list as Modifiers. Each change then raises the
 * attribute-update event so dependent stats are recalculated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan 
{
    [DisallowMultipleComponent]
    public class Player_Modifiers : MonoBehaviour 
    {
        #region Events
        private void OnEnable()
        {
            SetInitialReferences();
            
            MasterSingleton<Player_Master>.Instance.EventAddModifier += AddModifier;
            MasterSingleton<Player_Master>.Instance.EventRemoveModifier += RemoveModifier;
        }

        private void OnDisable()
        {
            if(MasterSingleton<Player_Master>.Instance == null) return;

            MasterSingleton<Player_Master>.Instance.EventAddModifier -= AddModifier;
            MasterSingleton<Player_Master>.Instance.EventRemoveModifier -= RemoveModifier;
        }
        #endregion Events

        #region Unity Methods
        private void SetInitialReferences()
        {
            // Both lists are replaced on each enable, so modifiers added before a disable are
            // forgotten.
            modifiers = new List<PlayerBuff>();
            groupedModifiers = new List<PlayerBuff>();
        }
        #endregion Unity Methods
        
        /// <summary>
        /// This list is rebuilt on every change, so edits made to its entries from outside are lost
        /// on the next add or remove.
        /// </summary>
        [HideInInspector]
        public List<PlayerBuff> groupedModifiers;
        private List<PlayerBuff> modifiers;

        private void AddModifier(PlayerBuff playerBuff)
        {
            modifiers.Add(playerBuff);
            CalculateModifiers();
            MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
        }

        private void RemoveModifier(PlayerBuff playerBuff)
        {
            // Only the first matching entry is removed. A buff that isn't in the list changes
            // nothing there, but the list is still regrouped and attributes are still updated.
            modifiers.Remove(playerBuff);
            CalculateModifiers();
            MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
        }

        private void CalculateModifiers()
        {
            groupedModifiers.Clear();
            foreach (var modifier in modifiers)
            {
                // For example, two Jump modifiers with values 10 and 5 become one Jump entry with
                // value 15; value2 is summed the same way.
                PlayerBuff groupedModifier = groupedModifiers.FirstOrDefault(b => b.buffType == modifier.buffType);
                if(groupedModifier == null)
                {
                    // A new PlayerBuff is created rather than reusing the modifier, so the summing
                    // below never changes the stored modifiers.
                    groupedModifiers.Add(new PlayerBuff(modifier.buffType, modifier.value, modifier.value2));
                }
                else
                {
                    groupedModifier.value += modifier.value;
                    groupedModifier.value2 += modifier.value2;
                }
            }
        }
	}
}
