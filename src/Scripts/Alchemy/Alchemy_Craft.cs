/*
 * Runs the alchemy craft button: it labels the button, checks ingredients, spends ingredients or
 * crystals, adds the resulting potion to the inventory and plays a herb-flight animation. The
 * selected recipe comes from the Alchemy_RecipeSelect on the Alchemy_Master object, and the four
 * herb slots come from AlchemyWindowRefs. SetInitialReferences runs in OnEnable, so both are set
 * before Start attaches the click handler. Each herb that finishes its flight raises the UI update
 * event, which refreshes the slot counts and, through Alchemy_UI, the button text.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan
{
    public class Alchemy_Craft : MonoBehaviour
    {
        [SerializeField]
        protected AudioClip craftSound;

        public float appearDuration = 0.4f;
        public float duration = 1.0f;
        public Color craftButtonColor;
        public Color craftButtonColorCrystals;
        public Ease animationEase = Ease.InCubic;

        private Alchemy_RecipeSelect alchemyRecipeSelect;
        private AlchemyWindowRefs alchemyWindowRefs;
        private AlchemySlot[] alchemySlots;
        /// <summary>
        /// Holds the current punch-scale tween on the crafted potion; it is killed before a new one
        /// starts, so quick repeated crafts do not stack punches.
        /// </summary>
        private Tweener punchTweener;

        private void OnEnable()
        {
            SetInitialReferences();

            MasterSingleton<Alchemy_Master>.Instance.EventUpdateCraftButtonText += UpdateCraftButtonText;
        }


        private void OnDisable()
        {
            // Unsubscribing is skipped when the singleton Instance is null, since dereferencing it
            // would throw.
            if (MasterSingleton<Alchemy_Master>.Instance == null)
            {
                return;
            }

            MasterSingleton<Alchemy_Master>.Instance.EventUpdateCraftButtonText -= UpdateCraftButtonText;
        }

        private void Start()
        {
            // Start runs after OnEnable, so alchemyWindowRefs is already set; the listener is
            // added once per component lifetime, not on every enable.
            alchemyWindowRefs.craftButton.OnClick.AddListener(TryCraftItem);
        }

        private void SetInitialReferences()
        {
            alchemyWindowRefs = SceneReferences.GetReference<AlchemyWindowRefs>();
            alchemyRecipeSelect = MasterSingleton<Alchemy_Master>.Instance.GetComponent<Alchemy_RecipeSelect>();
            // The order of this array sets each herb's index, which drives its animation delay,
            // its path direction and which herb fires the final effect.
            alchemySlots = new AlchemySlot[] { alchemyWindowRefs.herbSlot1, alchemyWindowRefs.herbSlot2, alchemyWindowRefs.herbSlot3, alchemyWindowRefs.herbSlot4 };
        }

        private void UpdateCraftButtonText()
        {
            if (CanCraftPotion())
            {
                alchemyWindowRefs.craftButtonText.text = I2.Loc.ScriptLocalization.Buttons.Craft;
                alchemyWindowRefs.craftButtonTop.color = craftButtonColor;
            }
            else
            {
                // With ingredients short, the label shows the recipe item's crystal price, green
                // when saved crystals cover it and red otherwise; a price of 50 with 40 crystals
                // shows red.
                string color = (alchemyRecipeSelect.selectedAlchemyRecipe.itemRecipe.item.price <= GameState.saveData.crystalsQuantity ? "green" : "red");
                string price = string.Format("<color={0}>{1}<color=white>", color, alchemyRecipeSelect.selectedAlchemyRecipe.itemRecipe.item.price);
                alchemyWindowRefs.craftButtonText.text = string.Format(I2.Loc.ScriptLocalization.Buttons.CraftForCrystals, price);
                alchemyWindowRefs.craftButtonTop.color = craftButtonColorCrystals;
            }
        }

        /// <summary>
        /// Three outcomes. With enough ingredients, they are removed and the potion is crafted.
        /// With too few ingredients but crystals that reach the price (equal counts as enough), the
        /// price is deducted and the potion is crafted without taking any ingredients. Otherwise
        /// the crystals shop opens, with the UI update passed in as its callback.
        /// </summary>
        private void TryCraftItem()
        {
            if (!CanCraftPotion())
            {
                if (alchemyRecipeSelect.selectedAlchemyRecipe.itemRecipe.item.price > GameState.saveData.crystalsQuantity)
                {
                    MasterSingleton<Shop_Master>.Instance.CallEventShowCrystalsShop(MasterSingleton<Alchemy_Master>.Instance.CallEventUpdateUI);
                }
                else
                {
                    MasterSingleton<Inventory_Master>.Instance.CallEventDeductCrystals(alchemyRecipeSelect.selectedAlchemyRecipe.itemRecipe.item.price);
                    CraftPotion();
                }

                return;
            }

            RemoveIngredients();
            CraftPotion();
        }

        private void RemoveIngredients()
        {
            // With freePurchases on, nothing is removed; CanCraftPotion also returns true then, so
            // crafting is free.
            if (Settings.gameSettings.freePurchases)
            {
                return;
            }

            foreach (AlchemyIngredient ingredient in alchemyRecipeSelect.selectedAlchemyRecipe.recipeIngredients)
            {
                MasterSingleton<Inventory_Master>.Instance.CallEventRemoveItem(ingredient.item.id, ingredient.amount);
            }

            // Counts and button text refresh right after removal, before the animation has
            // finished.
            MasterSingleton<Alchemy_Master>.Instance.CallEventUpdateUI();
        }

        private void CraftPotion()
        {
            // The animation starts first but is not awaited; the potion is added to the inventory
            // at once.
            StartCraftAnimation();

            int potionID = alchemyRecipeSelect.selectedAlchemyRecipe.itemResult.item.id;
            int recipeID = alchemyRecipeSelect.selectedAlchemyRecipe.itemRecipe.itemID;

            MasterSingleton<Inventory_Master>.Instance.AddItemToInventory(potionID, alchemyRecipeSelect.selectedAlchemyRecipe.itemResult.amount);

            // The craft counter only rises for recipes already in the saved opened list, keyed by
            // the recipe item's ID; an ID missing from the list is silently ignored.
            IncreaseCraftCount(recipeID);

            MasterSingleton<Alchemy_Master>.Instance.CallEventPotionCrafted();
            SendAnalyticEvent(alchemyRecipeSelect.selectedAlchemyRecipe.itemResult.item.slug);
        }

        private void SendAnalyticEvent(string potionSlug)
        {
            MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent("item_crafted", "item_name", potionSlug);
        }

        private void IncreaseCraftCount(int recipeID)
        {
            RecipeCraftData craftData = GameState.saveData.openedAlchemyRecipes.FirstOrDefault(r => r.recipeID == recipeID);
            if (craftData == null)
            {
                return;
            }

            craftData.craftCount++;
        }

        private void StartCraftAnimation()
        {
            for (int i = 0; i < alchemySlots.Length; i++)
            {
                // Only slots whose image container is active, meaning slots that hold an
                // ingredient, get a herb; with two ingredients, slots 3 and 4 are skipped.
                if (alchemySlots[i].backImage.transform.parent.gameObject.activeInHierarchy)
                {
                    StartHerbAnimation(i);
                }
            }
        }

        private void StartHerbAnimation(int herbIndex)
        {
            Image herbImage = alchemySlots[herbIndex].backImage;
            // Herbs start 0.1 s apart: index 0 starts at once and index 3 after 0.3 s.
            float delay = 0.1f * herbIndex;

            GameObject herbAnimationInstance = MasterSingleton<PrefabContainer>.Instance.GetPrefab(PrefabNames.HerbAnimation).Spawn(herbImage.transform);
            // The herb is spawned at the slot image, then reparented to the window, and its local
            // scale is reset to one afterwards.
            herbAnimationInstance.transform.SetParent(alchemyWindowRefs.transform);
            herbAnimationInstance.transform.localScale = Vector3.one;
            HerbAnimationRefs herbAnimation = herbAnimationInstance.GetComponent<HerbAnimationRefs>();

            UpdateParticleColors(herbAnimation);

            herbAnimation.herbImage.sprite = herbImage.sprite;
            // The herb starts invisible; the fade-in's OnStart launches the flight, so movement
            // also waits for the per-herb delay.
            herbAnimation.herbAnimation.alpha = 0.0f;
            herbAnimation.herbAnimation.DOFade(1.0f, appearDuration).OnStart(() => MoveHerbToPoint(herbAnimation, duration, herbIndex)).SetDelay(delay);
        }

        private void MoveHerbToPoint(HerbAnimationRefs herb, float moveDuration, int herbIndex)
        {
            // The fade-out starts 0.2 s before the move ends; with a duration of 1.0 it runs from
            // 0.8 s to 1.0 s.
            herb.herbAnimation.DOFade(0.0f, 0.2f).SetDelay(moveDuration - 0.2f);
            herb.herbGlow.Play();

            // Herbs 1 and 3 take a vertically mirrored path, so neighbouring herbs curve in
            // opposite directions.
            Vector3[] path = GetHerbAnimationPath(herbIndex == 1 || herbIndex == 3);

            Vector3 maxScale = new Vector3(0.4f, 0.4f, 0.0f);

            // Blendable scales add to the current value: starting from 1, the scale rises by 0.4
            // to 1.4 over the first half, then falls by 1.0 to about 0.4 by the end.
            herb.transform.DOBlendableScaleBy(maxScale, moveDuration / 2.0f).SetEase(animationEase).OnComplete(() =>
            {
                herb.transform.DOBlendableScaleBy(new Vector3(-1.0f, -1.0f, 0.0f), moveDuration / 2.0f);
            });

            // The herb follows a CatmullRom curve through the points with orientation ignored, and
            // completing the path finishes that herb.
            herb.transform.DOPath(path, moveDuration, PathType.CatmullRom, PathMode.Ignore, 10).SetEase(animationEase).OnComplete(() =>
            {
                FinishAnimation(herb, herbIndex);
            });
        }

        private Vector3[] GetHerbAnimationPath(bool invert)
        {
            // The sign of k mirrors every vertical offset; the first offset is k * 1.5, which is
            // 2.25 above or below the potion.
            float k = invert ? -1.5f : 1.5f;

            // Offsets around the crafted potion image shrink step by step and alternate between
            // axes, so the herb spirals inward and ends exactly on the potion's position.
            return new Vector3[]
            {
                new Vector3(0, 0),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(0 , k * 1.5f),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(-1.5f, k * 0),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(0, k * -0.5f),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(0.6f, k * 0),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(0, k * 0.3f),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(-0.3f, k * 0),
                alchemyWindowRefs.craftedPotion.backImage.transform.position + new Vector3(0, k * -0.1f),
                alchemyWindowRefs.craftedPotion.backImage.transform.position
            };
        }

        private void UpdateParticleColors(HerbAnimationRefs herb)
        {
            var particleSystems = herb.craftEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in particleSystems)
            {
                var main = particleSystem.main;
                main.startColor = alchemyRecipeSelect.selectedAlchemyRecipe.itemResult.item.PotionColor;
            }
        }

        private void FinishAnimation(HerbAnimationRefs herb, int herbIndex)
        {
            herb.herbGlow.Stop();
            // Only herb 0 triggers the punch, the particles and the sound, so each craft gives one
            // effect however many herbs fly.
            if (herbIndex == 0)
            {
                punchTweener?.Kill();
                punchTweener = alchemyWindowRefs.craftedPotion.backImage.transform.parent.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.2f, 10, 1);
                herb.craftEffect.Play();
                Singleton<SoundManager>.Instance.PlaySingle(craftSound, 0);
            }
            herb.gameObject.Recycle(herb.craftEffect.main.duration);
            // The UI update is raised once for each finishing herb, so a four-ingredient craft
            // refreshes four times.
            MasterSingleton<Alchemy_Master>.Instance.CallEventUpdateUI();
        }

        /// <summary>
        /// Every ingredient is checked, even after a shortfall is found; needing 2 of a herb while
        /// owning 1 makes the result false.
        /// </summary>
        private bool CanCraftPotion()
        {
            if (Settings.gameSettings.freePurchases)
            {
                return true;
            }

            bool result = true;
            foreach (AlchemyIngredient ingredient in alchemyRecipeSelect.selectedAlchemyRecipe.recipeIngredients)
            {
                int itemAmount = MasterSingleton<Inventory_Master>.Instance.GetItemAmount(ingredient.item);
                if (ingredient.amount > itemAmount)
                {
                    result = false;
                }
            }

            return result;
        }     
    }
}
