/*
 * Acts as the hub for the player object, reached through MasterSingleton<Player_Master>.Instance.
 * Other player components subscribe to its events and raise them through the matching CallEvent
 * methods, which do nothing when no handler is attached. On enable it caches sibling components
 * from the same game object and exposes their state through properties: item bonuses, buffs,
 * modifiers, almost-dead, jump height, and a speed scaled by distance along x. The attribute
 * calculation events return their value through an out parameter, which is 0 when nothing is
 * subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{

    [DisallowMultipleComponent]
    public class Player_Master : MasterSingleton<Player_Master> 
    {
        /// <summary>
        /// These are cached in SetInitialReferences. Bonuses and Modifiers check for a missing
        /// component; ItemBonuses, Speed, AlmostDead and JumpHeight read straight through.
        /// </summary>
        Player_Buffs playerBuffs;
        Player_Modifiers playerModifiers;
        Player_Speed playerSpeed;
        Player_Jump playerJump;
        Player_ItemFeatures playerItemFeatures;
        Player_Controller playerController;

        /// <summary>
        /// This is overwritten on every enable with the BoxCollider2D on this object, so an
        /// inspector assignment does not survive.
        /// </summary>
        public BoxCollider2D boxCollider;

        public Dictionary<ItemFeatureTypes, float> ItemBonuses 
        { 
            get 
            { 
                return playerItemFeatures.itemBonuses; 
            } 
        }

        /// <summary>
        /// Without a Player_Buffs component, a fresh empty list is returned. Checks such as
        /// Player_Input's All and Any then see no buffs rather than null, and adding to that list
        /// changes nothing.
        /// </summary>
        public List<PlayerBuff> Bonuses 
        { 
            get 
            { 
                if(playerBuffs != null)
                    return playerBuffs.bonuses;
                else
                    return new List<PlayerBuff>();
            } 
        }

        public List<PlayerBuff> Modifiers 
        { 
            get 
            { 
                if(playerModifiers != null)
                    return playerModifiers.groupedModifiers;
                else
                    return new List<PlayerBuff>();
            } 
        }

        /// <summary>
        /// Dynamic speed from Player_Speed, multiplied by the distance adjustment factor.
        /// </summary>
        public float Speed
        { 
            get
            { 
                return playerSpeed.dynamicSpeed * GetDistanceAdjustment();
            }
        }

        /// <summary>
        /// The flag lives on Player_Controller. Player_Health sets it at zero health, and
        /// Player_Input stops reading input while it is set.
        /// </summary>
        public bool AlmostDead
        {
            get
            {
                return playerController.almostDead;
            }
            set
            {
                playerController.almostDead = value;
            }
        }

        public float JumpHeight
        { 
            get
            { 
                return playerJump.dynamicJumpHeight;
            }
        }

        #region Events

        /// <summary>
        /// Events can only be invoked inside this class, so other components raise them through the
        /// CallEvent methods below.
        /// </summary>
        public event System.Action EventJump;
        public event System.Action EventDie;
        public event System.Action EventShowDeathEffect;
        public event System.Action EventAttack;
        public event System.Action EventEndAttack;
        /// <summary>
        /// The result comes back through the out parameter. With several handlers, each one writes
        /// the same variable, so the last handler invoked decides the value.
        /// </summary>
        public delegate void PlayerAttributeEventHandler(out float attribute, float baseAttribute, ItemFeatureTypes itemFeatureType, BuffTypes buffType);
        public event PlayerAttributeEventHandler EventCalculatePlayerAttribute;
        public delegate void PlayerAttributesEventHandler(out float attribute, float baseAttribute, ItemFeatureTypes itemFeatureType, BuffTypes[] buffTypes);
        public event PlayerAttributesEventHandler EventCalculatePlayerAttributes;

        public event System.Action EventBeginInteract;
        public event System.Action EventStopInteract;
        /// <summary>
        /// This is the recompute signal. Player_ItemFeatures and Player_Modifiers raise it after
        /// changing their totals, and Player_Health and Player_Jump recompute maximum health and
        /// jump height on it.
        /// </summary>
        public event System.Action EventUpdatePlayerAttributes;
        public event System.Action EventPlayStepsSound;
        public event System.Action EventPlayLandingSound;
        public event System.Action EventDisablePlayer;
        public event System.Action EventPlayerStunned;
        public event System.Action EventUpdateUI;

        public event System.Action<GameObject> EventStartAttackAnimation;

        public event System.Action<int> EventTakeDamage;

        public event System.Action<int> EventHealthDeduction;
        public event System.Action<int> EventHealthIncrease;
        public event System.Action<int> EventDamageDeduction;
        public event System.Action<int> EventDamageIncrease;
        public event System.Action<int> EventMaxDamageDeduction;
        public event System.Action<int> EventMaxDamageIncrease;
        public event System.Action<int> EventResurrect;
        public event System.Action<float> EventSpeedDeduction;
        public event System.Action<float> EventSpeedIncrease;
        public event System.Action<float> EventJumpHeightIncrease;
        public event System.Action<float> EventJumpHeightDeduction;
        public event System.Action<float> EventStun;

        public event System.Action<PlayerBuff> EventAddPlayerBuff;
        public event System.Action<PlayerBuff> EventRemovePlayerBuff;

        public event System.Action<PlayerBuff> EventAddModifier;
        public event System.Action<PlayerBuff> EventRemoveModifier;

        public event System.Action<BattleText> EventShowBattleText;

        #endregion Events

        /// <summary>
        /// Sibling references are refreshed on every enable, after the base singleton's own enable
        /// logic.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            SetInitialReferences();
            CheckAsserts();
        }

        private void SetInitialReferences()
        {
            playerItemFeatures = GetComponent<Player_ItemFeatures>();
            playerBuffs = GetComponent<Player_Buffs>();
            playerModifiers = GetComponent<Player_Modifiers>();
            playerSpeed = GetComponent<Player_Speed>();
            playerJump = GetComponent<Player_Jump>();
            playerController = GetComponent<Player_Controller>();
            boxCollider = GetComponent<BoxCollider2D>();
        }

        private void CheckAsserts()
        {
        }

        private float GetDistanceAdjustment()
        {
            int currentPosition = Mathf.FloorToInt(transform.position.x);
            // Factor = 1 + (floored x / DiffIncreaseDistance) × playerSpeedIncreaseProc / 100. For
            // example, x = 200, a distance of 100 and 5 percent give 1 + 2 × 5 / 100 = 1.1. With
            // positive settings, a negative x gives a factor below 1.
            float adjustFactor = 1f + (currentPosition / Settings.difficultySettings.DiffIncreaseDistance) * Settings.difficultySettings.Characters.playerSpeedIncreaseProc / 100f;
            return adjustFactor;
        }

        public void CallEventStun(float duration)
        {
            // Every CallEvent method follows this pattern: raise the event if anyone is
            // subscribed, otherwise do nothing.
            if(EventStun != null) EventStun(duration);
        }

        public void CallEventJump()
        {
            if(EventJump != null) EventJump();
        }

        public void CallEventBeginInteract()
        {
            if(EventBeginInteract != null) EventBeginInteract();
        }

        public void CallEventStopInteract()
        {
            if(EventStopInteract != null) EventStopInteract();
        }

        public void CallEventTakeDamage(int amount)
        {
            if(EventTakeDamage != null) EventTakeDamage(amount);
        }

        public void CallEventHealthDeduction(int amount)
        {
            if(EventHealthDeduction != null) EventHealthDeduction(amount);
        }

        public void CallEventHealthIncrease(int amount)
        {
            if(EventHealthIncrease != null) EventHealthIncrease(amount);
        }

        public void CallEventDamageDeduction(int amount)
        {
            if(EventDamageDeduction != null) EventDamageDeduction(amount);
        }

        public void CallEventDamageIncrease(int amount)
        {
            if(EventDamageIncrease != null) EventDamageIncrease(amount);
        }

        public void CallEventMaxDamageDeduction(int amount)
        {
            if(EventMaxDamageDeduction != null) EventMaxDamageDeduction(amount);
        }

        public void CallEventMaxDamageIncrease(int amount)
        {
            if(EventMaxDamageIncrease != null) EventMaxDamageIncrease(amount);
        }

        public void CallEventSpeedDeduction(float amount)
        {
            if(EventSpeedDeduction != null) EventSpeedDeduction(amount);
        }

        public void CallEventSpeedIncrease(float amount)
        {
            if(EventSpeedIncrease != null) EventSpeedIncrease(amount);
        }

        public void CallEventJumpHeightIncrease(float amount)
        {
            if(EventJumpHeightIncrease != null) EventJumpHeightIncrease(amount);
        }

        public void CallEventJumpHeightDeduction(float amount)
        {
            if(EventJumpHeightDeduction != null) EventJumpHeightDeduction(amount);
        }

        public void CallEventDie()
        {
            if(EventDie != null) EventDie();
        }

        public void CallEventShowDeathEffect()
        {
            if(EventShowDeathEffect != null) EventShowDeathEffect();
        }

        public void CallEventAttack()
        {
            if(EventAttack != null) EventAttack();
        }

        public void CallEventEndAttack()
        {
            if(EventEndAttack != null) EventEndAttack();
        }

        public void CallEventStartAttackAnimation(GameObject target)
        {
            if(EventStartAttackAnimation != null) EventStartAttackAnimation(target);
        }

        /// <summary>
        /// The caller's variable is the out target. When nothing is subscribed the attribute is 0,
        /// not the base value, so callers must handle 0 (Player_Jump clamps it up).
        /// </summary>
        public void CallEventCalculatePlayerAttribute(out float attribute, float baseAttribute, 
            ItemFeatureTypes itemFeatureType, BuffTypes buffType)
        {
            if(EventCalculatePlayerAttribute != null)
            {
                EventCalculatePlayerAttribute(out attribute, baseAttribute, itemFeatureType, buffType);
            }
            else
            {
                attribute = 0f;
            }
        }

        /// <summary>
        /// Same as the single-buff version, but several buff types are passed at once; the result
        /// is also 0 without subscribers.
        /// </summary>
        public void CallEventCalculatePlayerAttributes(out float attribute, float baseAttribute, 
            ItemFeatureTypes itemFeatureType, BuffTypes[] buffType)
        {
            if(EventCalculatePlayerAttributes != null)
            {
                EventCalculatePlayerAttributes(out attribute, baseAttribute, itemFeatureType, buffType);
            }
            else
            {
                attribute = 0f;
            }
        }

        public void CallEventAddPlayerBuff(PlayerBuff playerBuff)
        {
            if(EventAddPlayerBuff != null) EventAddPlayerBuff(playerBuff);
        }

        public void CallEventRemovePlayerBuff(PlayerBuff playerBuff)
        {
            if(EventRemovePlayerBuff != null) EventRemovePlayerBuff(playerBuff);
        }

        public void CallEventAddModifier(PlayerBuff playerBuff)
        {
            if(EventAddModifier != null) EventAddModifier(playerBuff);
        }

        public void CallEventRemoveModifier(PlayerBuff playerBuff)
        {
            if(EventRemoveModifier != null) EventRemoveModifier(playerBuff);
        }

        public void CallEventShowBattleText(BattleText battleText)
        {
            if(EventShowBattleText != null) EventShowBattleText(battleText);
        }

        public void CallEventUpdatePlayerAttributes()
        {
            if(EventUpdatePlayerAttributes != null) EventUpdatePlayerAttributes();
        }

        public void CallEventPlayStepsSound()
        {
            if(EventPlayStepsSound != null) EventPlayStepsSound();
        }

        public void CallEventPlayLandingSound()
        {
            if(EventPlayLandingSound != null) EventPlayLandingSound();
        }

        public void CallEventDisablePlayer()
        {
            if(EventDisablePlayer != null) EventDisablePlayer();
        }

        public void CallEventPlayerStunned()
        {
            if(EventPlayerStunned != null) EventPlayerStunned();
        }

        public void CallEventUpdateUI()
        {
            if(EventUpdateUI != null) EventUpdateUI();
        }

        /// <summary>
        /// The value passed is a health percentage, not an absolute amount.
        /// </summary>
        public void CallEventResurrect(int healthPercent)
        {
            if(EventResurrect != null) EventResurrect(healthPercent);
        }

        public float CallEventGetItemFeatureValue(ItemFeatureTypes itemFeature)
        {
            // FirstOrDefault gives 0 when the feature is absent, which the check below treats like
            // a zero bonus.
            float value = ItemBonuses.Where(feature => feature.Key == itemFeature)
                .Select(feature => feature.Value)
                .FirstOrDefault();
            // Turns a percentage bonus into a multiplier: a stored 25 gives 1.25, -20 gives 0.8,
            // and a missing or zero feature gives 1.
            if(value != 0)
            {
                return 1f + value / 100f;
            }
            else
            {
                return 1f;
            }
        }



    }
}
