/*
 * Keeps the player's active buffs and applies their side effects. Add and remove events from
 * Player_Master update the buff list, apply or undo collision-mask and time-scale effects, and
 * spawn or recycle one visual effect per prefab. After every change, buffs are merged by type into
 * the bonuses list and Player_Master is told to recompute player attributes. Timed buffs are
 * removed by a coroutine, which uses either scaled or unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelteVan
{
    [DisallowMultipleComponent]
    public class Player_Buffs : MonoBehaviour
    {
        /// <summary>
        /// One entry per buff type, with the values of all active buffs of that type summed;
        /// rebuilt by CalculateBonuses.
        /// </summary>
        public List<PlayerBuff> bonuses;

        private List<PlayerBuff> buffs;
        /// <summary>
        /// Time scale saved when the first Time buff arrives, restored when a Time buff is removed.
        /// </summary>
        private float lastGameTimeScale;
        private Controller2D controller;
        /// <summary>
        /// Spawned effect objects keyed by prefab, so buffs sharing a prefab share one effect
        /// instance.
        /// </summary>
        private Dictionary<PrefabNames, GameObject> spawnedEffects;

        void OnEnable()
        {
            SetInitialReferences();
            MasterSingleton<Player_Master>.Instance.EventAddPlayerBuff += AddPlayerBuff;
            MasterSingleton<Player_Master>.Instance.EventRemovePlayerBuff += RemovePlayerBuff;
        }

        void OnDisable()
        {
            if (MasterSingleton<Player_Master>.Instance == null)
            {
                return;
            }
            MasterSingleton<Player_Master>.Instance.EventAddPlayerBuff -= AddPlayerBuff;
            MasterSingleton<Player_Master>.Instance.EventRemovePlayerBuff -= RemovePlayerBuff;
        }

        void SetInitialReferences()
        {
            this.buffs = new List<PlayerBuff>();
            this.bonuses = new List<PlayerBuff>();
            this.spawnedEffects = new Dictionary<PrefabNames, GameObject>();
            this.controller = GetComponent<Controller2D>();
        }

        void AddPlayerBuff(PlayerBuff playerBuff)
        {
            // Added before ApplyBuffEffect runs, which is what the Time case's count of 1 relies
            // on to detect the first Time buff.
            buffs.Add(playerBuff);
            ApplyBuffEffect(playerBuff);
            SpawnBuffVisualEffect(playerBuff.effectPrefab);
            // Buffs without a positive duration stay until an explicit remove event.
            if (playerBuff.DynamicDuration > 0f)
            {
                StartCoroutine(RemoveBuff(playerBuff));
            }
            CalculateBonuses();
            MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
        }

        void RemovePlayerBuff(PlayerBuff playerBuff)
        {
            buffs.Remove(playerBuff);
            RemoveBuffEffect(playerBuff);
            CalculateBonuses();
            MasterSingleton<Player_Master>.Instance.CallEventUpdatePlayerAttributes();
        }

        void CalculateBonuses()
        {
            this.bonuses.Clear();
            foreach (PlayerBuff buff in this.buffs)
            {
                // Merged entries are new PlayerBuff objects, so summing into them never changes
                // the original buffs.
                PlayerBuff existedBuff = bonuses.FirstOrDefault(b => b.buffType == buff.buffType);
                if (existedBuff == null)
                {
                    this.bonuses.Add(new PlayerBuff(buff.buffType, buff.value, buff.value2));
                }
                else
                {
                    existedBuff.value += buff.value;
                    existedBuff.value2 += buff.value2;
                }
            }
        }

        IEnumerator RemoveBuff(PlayerBuff playerBuff)
        {
            // Real-time buffs use unscaled time, so they still expire on schedule while a Time
            // buff slows the game.
            if (playerBuff.realTime)
            {
                yield return new WaitForSecondsRealtime(playerBuff.DynamicDuration);
            }
            else
            {
                yield return new WaitForSeconds(playerBuff.DynamicDuration);
            }
            // The visual effect is recycled here, on timed expiry, before the buff is removed.
            RecycleBuffVisualEffect(playerBuff.effectPrefab);
            RemovePlayerBuff(playerBuff);
        }

        void ApplyBuffEffect(PlayerBuff playerBuff)
        {
            switch (playerBuff.buffType)
            {
                case BuffTypes.Gecko:
                    // Adds layer 24 to the controller's collision mask.
                    this.controller.collisionMask |= 1 << 24;
                    break;
                case BuffTypes.Time:
                    if (buffs.Count(b => b.buffType == BuffTypes.Time) == 1)
                        this.lastGameTimeScale = Time.timeScale;
                    // Multiplies the current scale by the buff's percentage: scale 1 with value 50
                    // gives 0.5, and a second Time buff compounds on top of that.
                    var scaleTime = Time.timeScale * playerBuff.DynamicValue / 100f;
                    MasterSingleton<GameManager_Master>.Instance.CallEventSetTimeScale(scaleTime);
                    break;
            }
        }

        void RemoveBuffEffect(PlayerBuff playerBuff)
        {
            switch (playerBuff.buffType)
            {
                case BuffTypes.Gecko:
                    // The buff has already left the list, so the bit is toggled off only once no
                    // Gecko buff remains.
                    if (!buffs.Any(b => b.buffType == BuffTypes.Gecko))
                        controller.collisionMask ^= 1 << 24;
                    break;
                case BuffTypes.Time:
                    // Returns to the scale saved when the first Time buff was added.
                    MasterSingleton<GameManager_Master>.Instance.CallEventSetTimeScale(lastGameTimeScale);
                    break;
            }
        }

        void SpawnBuffVisualEffect(PrefabNames effectPrefabName)
        {
            // Skips when there is no effect prefab, or when that prefab is already shown for
            // another buff.
            if (effectPrefabName == PrefabNames.None || this.spawnedEffects.ContainsKey(effectPrefabName))
            {
                return;
            }
            var effect = MasterSingleton<PrefabContainer>.Instance.GetPrefab(effectPrefabName);
            // Parented to the player at the local origin so that the effect follows the player.
            var spawnedEffect = effect.Spawn(MasterSingleton<Player_Master>.Instance.transform);
            spawnedEffect.transform.localPosition = Vector3.zero;
            spawnedEffect.transform.localScale = Vector3.one;
            this.spawnedEffects.Add(effectPrefabName, spawnedEffect);
        }

        void RecycleBuffVisualEffect(PrefabNames effectPrefabName)
        {
            if (this.spawnedEffects.ContainsKey(effectPrefabName))
            {
                this.spawnedEffects[effectPrefabName].Recycle();
                this.spawnedEffects.Remove(effectPrefabName);
            }
        }
    }
}
