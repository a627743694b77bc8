/*
 * Runs a treasure chest that the player searches over time. Awake either fixes a tutorial gold
 * amount or spawns an ItemFromChest child used to display found items. OnEnable rolls fresh gold
 * and sprites, then announces the spawn one second later. Interactable_Master events drive each
 * search: begin opens the chest and starts a progress bar of searchDuration, and progress ticks
 * pay gold. At 100 percent a single key, crystal, herb or gold bonus is granted, and above 99
 * percent the chest ends, completes and destroys the interaction and hides itself. Ending early
 * closes the lid and stops the search loop sound.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace MelteVan
{
    [RequireComponent(typeof(Interactable_Master))]
    [RequireComponent(typeof(Interactable_Name))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class Interactable_Chest : MonoBehaviour
    {
        [SerializeField] protected Sprite[] closedChestSprites;
        [SerializeField] protected Sprite[] openChestSprites;
        [SerializeField] protected float searchDuration = 2f;
        /// <summary>
        /// Gold thresholds parallel to the sprite arrays; a one-element array marks the chest as a
        /// tutorial chest whose gold equals that element.
        /// </summary>
        [SerializeField] protected int[] minAmountForSprite;
        [SerializeField] protected SpriteRenderer treasureSpriteRenderer;
        [SerializeField] protected Sprite[] treasureSprites;
        [SerializeField] protected ItemFromChest itemFromChestPrefab;
        ItemFromChest itemFromChest;
        [SerializeField] protected AudioClip chestOpenSound;
        [SerializeField] protected AudioClip chestSearchSound;
        /// <summary>
        /// Progress percent at which the bonus is granted, also the divisor in GainGold.
        /// </summary>
        const int itemFoundPosition = 100;
        
        AudioSource searchAudioSource;
        Coroutine playSearchCoroutine;

        int goldAmount;
        bool itemFounded;
        SpriteRenderer chestSpriteRenderer;
        bool searchInProgress;
        Interactable_Master interactableMaster;
        bool chestIsEmpty;
        Sprite openChestSprite, closedChestSprite;
        
        /// <summary>
        /// Stays 0 in the first episode because Start only looks it up when currentEpisodeIndex is
        /// above 0.
        /// </summary>
        int keyItemID;
        const int crystalBonusCount = 1;

        void Awake()
        {
            SetInitialReferences();
            CheckAsserts();
            // Tutorial chests never get an ItemFromChest, so ShowFoundedBonus must not run for
            // them; TryTakeBonus returns early for them.
            if (IsTutorialChest())
            {
                goldAmount = GetTutorialGoldAmount();
            }
            else
            {
                InstantiateItemFromChest();
            }
            // Picks sprites for the current gold and hides any previously shown found item.
            ResetChest();
        }

        void OnEnable()
        {
            // Tutorial chests keep their fixed gold across re-enables instead of rerolling it.
            if (!IsTutorialChest())
            {
                GenerateChestContent();
            }
            interactableMaster.EventBeginInteract += SearchTheChest;
            interactableMaster.EventEndInteract += EndInteract;
            interactableMaster.EventBeginProgress += StartGoldEffects;
            interactableMaster.EventProgress += SearchProgress;
        }

        void OnDisable()
        {
            interactableMaster.EventBeginInteract -= SearchTheChest;
            interactableMaster.EventEndInteract -= EndInteract;
            interactableMaster.EventBeginProgress -= StartGoldEffects;
            interactableMaster.EventProgress -= SearchProgress;
        }

        void Start()
        {
            if (GameState.currentEpisodeIndex > 0)
            {
	            keyItemID = ItemsDatabase.GetKeyItemID(GameState.RealLevelIndex);
            }
        }

        void SetInitialReferences()
        {
            interactableMaster = GetComponent<Interactable_Master>();
            chestSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        void CheckAsserts()
        {
        }

        void InstantiateItemFromChest()
        {
            itemFromChest = Instantiate(itemFromChestPrefab, transform);
        }

        void ResetItemFromChest()
        {
            // The tutorial chest has no instance, so this returns.
            if (itemFromChest == null)
            {
                return;
            }
            itemFromChest.transform.localScale = Vector3.one;
            itemFromChest.transform.position = transform.position;
            itemFromChest.gameObject.SetActive(false);
        }

        /// <summary>
        /// Gold must be set before ResetChest because the sprite tier depends on goldAmount.
        /// </summary>
        void GenerateChestContent()
        {
            UpdateGoldAmount();
            ResetChest();
            StartCoroutine(CallInteractableSpawnedAfterDelay());
        }

        /// <summary>
        /// The one-second wait lets the level finish setting up before listeners receive this
        /// chest's transform.
        /// </summary>
        IEnumerator CallInteractableSpawnedAfterDelay()
        {
            yield return new WaitForSeconds(1);
            LevelManager_Master.Instance.CallEventInteractableSpawned(transform);
        }

        /// <summary>
        /// Rolls in a fixed order and stops at the first success: key, then crystal, then herb. If
        /// none succeeds, or the herb lookup returns null, the player gets ten coin prices of gold.
        /// </summary>
        void TakeBonus()
        {
            if (IsGotKey())
            {
                var item = Inventory_Master.Instance.AddItemToInventory(keyItemID, 1);
                ShowFoundedBonus(item);
                return;
            }
            if (IsGotCrystal())
            {
                Inventory_Master.Instance.CallEventIncreaseCrystals(crystalBonusCount);
                return;
            }
            if (IsGotHerb())
            {
                var itemStack = Settings.spawnSettings.GetRandomHerb(transform.position);
                if (itemStack != null)
                {
                    var item = Inventory_Master.Instance.AddItemToInventory(itemStack.itemID, 1);
                    ShowFoundedBonus(item);
                    return;
                }
            }
            Inventory_Master.Instance.CallEventIncreaseGold(Settings.spawnSettings.GetCoinPrice() * 10);
        }

        bool IsGotKey()
        {
            var chance = Settings.spawnSettings.TreasureSpawnSettings.keySpawnSettings;
            // Random.Range with ints excludes the upper bound, so this rolls 0 to 100 and succeeds
            // with roughly chance out of 101.
            return UnityEngine.Random.Range(0, 101) < CalculateChance(chance);
        }

        bool IsGotCrystal()
        {
            var chance = Settings.spawnSettings.TreasureSpawnSettings.crystalSpawnSettings;
            return UnityEngine.Random.Range(0, 101) < CalculateChance(chance);
        }

        bool IsGotHerb()
        {
            var chance = Settings.spawnSettings.TreasureSpawnSettings.herbSpawnSettings;
            return UnityEngine.Random.Range(0, 101) < CalculateChance(chance);
        }

        /// <summary>
        /// Chance grows with the terrain block index and is capped by maxChance, e.g. baseChance 2
        /// × gain 0.5 × block 30 gives 30, which a maxChance of 25 reduces to 25.
        /// </summary>
        int CalculateChance(ChestContentSettings chestContentSettings)
        {
            var calculatedChance = Mathf.FloorToInt(chestContentSettings.baseChance
                                                    * chestContentSettings.gain * Terrain_Master.LastBlockIndex);
            return calculatedChance <= chestContentSettings.maxChance
                ? calculatedChance
                : chestContentSettings.maxChance;
        }

        void UpdateGoldAmount()
        {
            // A regular chest always holds five coin prices of gold.
            goldAmount = 5 * Settings.spawnSettings.GetCoinPrice();
        }

        void ResetChest()
        {
            chestIsEmpty = false;
            itemFounded = false;
            // Chooses the highest threshold not above goldAmount, or the lowest threshold if all
            // are higher, then takes its index. For example thresholds {0, 50, 200} with 120 gold
            // give 50 and index 1.
            int spriteIndex = Array.IndexOf(minAmountForSprite,
                                             minAmountForSprite.Where(x => x <= goldAmount).DefaultIfEmpty(minAmountForSprite.Min()).Max());
            openChestSprite = openChestSprites[spriteIndex];
            closedChestSprite = closedChestSprites[spriteIndex];
            chestSpriteRenderer.sprite = closedChestSprite;
            // The treasure sprite shown inside the open chest is picked at random on each reset.
            treasureSpriteRenderer.sprite = treasureSprites[UnityEngine.Random.Range(0, treasureSprites.Length)];
            ShowChest();
            ResetItemFromChest();
        }

        void SearchTheChest()
        {
            if (chestIsEmpty)
            {
                return;
            }
            // Cancels a loop-sound start still pending from an earlier, interrupted search.
            if (playSearchCoroutine != null)
            {
                StopCoroutine(playSearchCoroutine);
            }
            searchInProgress = true;
            Singleton<SoundManager>.Instance.PlaySingle(chestOpenSound);
            playSearchCoroutine = StartCoroutine(PlaySoundAfterDelay(0.4f));
            OpenChest();
            interactableMaster.CallEventBeginProgress(searchDuration);
        }

        IEnumerator PlaySoundAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            // If the player let go within the delay, the loop is skipped so it cannot keep playing
            // after the chest has closed.
            if (!searchInProgress)
            {
                yield break;
            }
            searchAudioSource = Singleton<SoundManager>.Instance.PlayLoop(chestSearchSound, 0);
        }

        void EndInteract()
        {
            // Guards against end events that arrive without a search, such as the ones
            // SearchProgress raises itself.
            if (!searchInProgress)
            {
                return;
            }
            searchInProgress = false;
            Singleton<SoundManager>.Instance.StopPlay(searchAudioSource);
            searchAudioSource = null;
            Inventory_Master.Instance.CallEventStopGoldEffects();
            CloseChest();
        }

        void OpenChest()
        {
            // Remembers the sprite shown before opening so CloseChest restores exactly that one.
            closedChestSprite = chestSpriteRenderer.sprite;
            chestSpriteRenderer.sprite = openChestSprite;
            treasureSpriteRenderer.gameObject.SetActive(true);
        }

        void CloseChest()
        {
            chestSpriteRenderer.sprite = closedChestSprite;
            treasureSpriteRenderer.gameObject.SetActive(false);
        }

        void ShowChest()
        {
            chestSpriteRenderer.enabled = true;
            // The first child is toggled together with the chest sprite.
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        void HideChest()
        {
            chestSpriteRenderer.enabled = false;
            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Gold and the bonus are handled before the completion check, so the final tick pays out
        /// before the chest is hidden and its interaction destroyed.
        /// </summary>
        void SearchProgress(float percent)
        {
            if (goldAmount > 0)
            {
                GainGold(percent);
            }
            if (!itemFounded)
            {
                TryTakeBonus(percent);
            }
            if (percent > 99f)
            {
                interactableMaster.CallEventEndInteract();
                interactableMaster.CallEventInteractCompleted();
                interactableMaster.CallEventDestroy();
                LevelManager_Master.Instance.CallEventChestOpened();
                HideChest();
            }
        }

        void GainGold(float percent)
        {
            // The cast applies to percent alone and the result is taken from the remaining gold
            // each tick. For example 50 gold at 40 percent pays 40 × 50 / 100 = 20, leaving 30.
            int addGoldAmount = (int) percent * goldAmount / itemFoundPosition;
            // Past 99 percent all remaining gold is paid and the chest is marked empty, so later
            // begin events do nothing.
            if (percent > 99f)
            {
                addGoldAmount = goldAmount;
                chestIsEmpty = true;
            }
            // A zero payout stops the gold effects, which can happen near the start when percent
            // is small.
            if (addGoldAmount == 0)
            {
                Inventory_Master.Instance.CallEventStopGoldEffects();
            }
            goldAmount -= addGoldAmount;
            if (addGoldAmount > 0)
            {
                Inventory_Master.Instance.CallEventIncreaseGold(addGoldAmount);
            }
        }

        void TryTakeBonus(float percent)
        {
            // The bonus is only granted once progress reaches 100.
            if (percent < itemFoundPosition)
            {
                return;
            }
            itemFounded = true;
            if (IsTutorialChest())
            {
                return;
            }
            TakeBonus();
            // The search loop is stopped as soon as a bonus is found.
            Singleton<SoundManager>.Instance.StopPlay(searchAudioSource);
            Achievements_Master.Instance.CallEventEarnAchievement("Treasure Hunter");
        }

        /// <summary>
        /// The effect duration is half the search time; an empty chest shows no gold effects.
        /// </summary>
        void StartGoldEffects(float percent)
        {
            if (goldAmount > 0)
            {
                Inventory_Master.Instance.CallEventStartGoldEffects(searchDuration / 2);
            }
        }

        void ShowFoundedBonus(Item item)
        {
            Singleton<SoundManager>.Instance.PlaySingle(item.pickUpSound);
            itemFromChest.gameObject.SetActive(true);
            itemFromChest.UpdateSprites(item.BackSprite, item.itemType == ItemTypes.Ingredient);
            AnimateFoundedItem(itemFromChest.gameObject, itemFromChest.GetSpriteRenderers());
        }

        /// <summary>
        /// The found item jumps up and right by (3, 5) and doubles in size over two seconds. Its
        /// sprites fade out during the second half, after which it is deactivated for reuse.
        /// </summary>
        void AnimateFoundedItem(GameObject itemObject, SpriteRenderer[] itemSpriteRenderers)
        {
            Vector3 jumpPos = new Vector3(3f, 5, 0f);
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(itemObject.transform.DOLocalMove(jumpPos, 2f).SetRelative());
            mySequence.Insert(0f, itemObject.transform.DOScale(2f, 2f));
            foreach (var spriteRenderer in itemSpriteRenderers)
            {
                mySequence.Insert(1, spriteRenderer.DOFade(0, 1));
            }

            mySequence.OnComplete(DisableFoundedItem);
        }

        void DisableFoundedItem()
        {
            itemFromChest.gameObject.SetActive(false);
        }

        bool IsTutorialChest()
        {
            return minAmountForSprite.Length == 1;
        }

        int GetTutorialGoldAmount()
        {
            return minAmountForSprite[0];
        }

        /// <summary>
        /// In the editor this keeps the threshold and open-sprite arrays the same length as
        /// closedChestSprites, which ResetChest indexes in parallel.
        /// </summary>
        void OnValidate()
        {
            if (closedChestSprites == null)
            {
                return;
            }
            if (closedChestSprites.Length != minAmountForSprite.Length)
            {
                Array.Resize(ref minAmountForSprite, closedChestSprites.Length);
            }
            if (closedChestSprites.Length != openChestSprites.Length)
            {
                Array.Resize(ref openChestSprites, closedChestSprites.Length);
            }
        }
    }
}
