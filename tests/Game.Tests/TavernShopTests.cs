/*
 * Tavern tests for playing an episode, the shop, crystal packs, remove ads, the inventory, alchemy
 * and buying a potion slot, each driven through named button clicks. LaunchToTavern writes a
 * finished-tutorial save with current daily quests, or relaunches an existing folder unchanged
 * when a path is given, then waits for the tavern. Purchases are unpaid unless
 * AcceptNextPurchaseForTest is called before the click, so each test can check both the refused
 * and the granted case. The helpers read results from GameState, the inventory and visible UI
 * texts.
 */
using System;
using System.Linq;
using DoozyUI;
using Example;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tavern's play, shop, crystals, remove ads, inventory, alchemy and potion slot jobs (J19-J24, J28).</summary>
    public class TavernShopTests : IDisposable
    {
        /// <summary>
        /// Each test's session is ended when xUnit disposes its instance.
        /// </summary>
        public void Dispose() => Session.End();

        static int Scene => SceneManager.GetActiveScene().buildIndex;

        static Inventory_Master Inventory => MasterSingleton<Inventory_Master>.Instance;

        static Inventory_UI InventoryUI => Inventory.GetComponent<Inventory_UI>();

        /// <summary>A second launch of a player who has finished the tutorial, with this save (and courage when given).</summary>
        static string LaunchToTavern(SaveData data, int? courage = null, string path = null)
        {
            // A given path means a relaunch: the save is left untouched and only the session is
            // started again, and data may then be null.
            if (path == null)
            {
                path = Session.Folder();
                data.tutorialFinished = true;
                data.welcomeRewardReceived = true;
                // Daily quests dated now keep the launch from renewing them.
                data.dailyQuests.AddRange(new[] { 0, 1, 2, 3, 5 }.Select(i => new DailyQuestState(i)));
                data.dailyQuestsDateInTicks = DateTime.Now.Ticks;
                PlayerPrefsHelper.Save(GamePrefs.IntroShowed, true);
                PlayerPrefsHelper.Save(GamePrefs.SaveString, DateTime.Now.Ticks + "%12%" + JsonUtility.ToJson(data));
                if (courage.HasValue)
                {
                    PlayerPrefsHelper.Save(GamePrefs.CourageCount, courage.Value);
                }
            }
            Host.LogoDuration = 0f;
            Session.Start(path);
            Assert.True(Host.WaitUntil(() => Scene == 3, 10f), "the logo never loaded the tavern");
            Host.Wait(1f);
            // A dialog may open when the tavern arrives; its right button is clicked if it is
            // shown, and nothing fails if it is not.
            Click("DialogRight", required: false);
            return path;
        }

        static void Click(string name, float wait = 0.5f, bool required = true)
        {
            bool clicked = Host.Click(name);
            // A required click fails when the button is not on the screen; the wait after it runs
            // either way.
            Assert.True(clicked || !required, name + " is not on the screen");
            Host.Wait(wait);
        }

        static bool Shown<T>() where T : AutoReferencerBase => Host.IsVisible(SceneReferences.GetReference<T>().gameObject);

        /// <summary>
        /// Only visible texts are searched, and null is returned when no visible text has that
        /// name.
        /// </summary>
        static string Text(string name) => Host.Visible<TMP_Text>().FirstOrDefault(t => t.name == name)?.text;

        static ShopButton ShopButton(string name) => Host.Visible<ShopButton>().Single(b => b.name == name);

        static void Category(string caption)
        {
            Assert.True(Host.Click(caption));
            Host.Wait(0.5f);
        }

        /// <summary>The item shown in an inventory slot (the UI recycles an emptied slot's item), or null.</summary>
        static GameObject ItemIn(int slot)
        {
            var item = InventoryUI.slots[slot].itemData;
            // An item object whose slot was emptied can stay in the slot while inactive, so only
            // an active item counts as present.
            return item != null && item.gameObject.activeInHierarchy ? item.gameObject : null;
        }

        static GameObject Slot(int slot) => InventoryUI.slots[slot].gameObject;

        #region J19 Play

        [Fact]
        public void PlayShowsTheEpisodesAndStartsTheChosenEpisodesLevel()
        {
            LaunchToTavern(new SaveData());
            Assert.False(Shown<EpisodesWindowRefs>());

            Click("Play");
            Assert.True(Shown<EpisodesWindowRefs>());
            // Zero wait: the level load starts at once, so the indices are checked before waiting
            // for scene 5.
            Click("Episode1", 0f);

            Assert.Equal(1, GameState.currentEpisodeIndex);
            Assert.Equal(1, GameState.currentLevelIndex);
            Assert.True(Host.WaitUntil(() => Scene == 5, 10f), "the episode's level was not loaded");
        }

        [Fact]
        public void PlayWithoutCourageOpensTheCourageDialogAndStaysInTheTavern()
        {
            LaunchToTavern(new SaveData(), courage: 0);
            Click("Play");
            Click("Episode1", 2f);

            // With no courage the episode button keeps the tavern (3) and opens the dialog titled
            // with the NotEnoughCourageTitle key.
            Assert.Equal(3, Scene);
            Assert.Equal("NotEnoughCourageTitle", Text("titleText"));
        }

        #endregion

        #region J20 Shop

        [Fact]
        public void ShopSellsEquipmentScrollsAndGold()
        {
            LaunchToTavern(new SaveData { goldQuantity = 1000, crystalsQuantity = 20 });
            Click("GoToShopMenu");
            Assert.True(Shown<ShopWindowRefs>());
            Assert.Equal(new[] { "armor_1", "boots_1", "helmet_1", "shield_1", "sword_1" },
                Host.Visible<ShopButton>().Select(b => b.shopItem.item.slug).OrderBy(s => s));
            // The price is green when it can be paid, red when it cannot.
            Assert.Equal(Colors.green, ShopButton("Button Buy sword_1").priceText.color);

            Click("Button Buy sword_1");
            Assert.True(Shown<ItemDescrWindowRefs>());
            Click("DescriptionRight");
            // Sword_1 costs 150 gold (1000 to 850), is put on the character at slot 3 as item 41,
            // and the shop then offers sword_2.
            Assert.Equal(850, GameState.saveData.goldQuantity);
            Assert.Contains(Inventory.ItemsOnCharacter, i => i.slug == "sword_1");
            Assert.Equal(41, GameState.saveData.itemIDs[3]);
            Assert.Contains(Host.Visible<ShopButton>(), b => b.name == "Button Buy sword_2");

            Category("Consumables");
            Click("Button Buy small_speed_scroll");
            Click("DescriptionRight");
            // A small speed scroll costs 3 crystals (20 to 17) and adds one item 201.
            Assert.Equal(17, GameState.saveData.crystalsQuantity);
            Assert.Equal(1, Inventory.GetItemAmount(201));

            Category("Gold");
            Click("ButtonBuyGoldSmall");
            Click("DescriptionRight");
            // The small gold pack turns 5 crystals into 500 gold: 850 to 1350 gold and 17 to 12
            // crystals.
            Assert.Equal(1350, GameState.saveData.goldQuantity);
            Assert.Equal(12, GameState.saveData.crystalsQuantity);
        }

        [Fact]
        public void NotEnoughGoldOrCrystalsOpensTheGoldOrCrystalShopAndBuysNothing()
        {
            LaunchToTavern(new SaveData { goldQuantity = 50, crystalsQuantity = 1 });
            Click("GoToShopMenu");
            Assert.Equal(Color.red, ShopButton("Button Buy sword_1").priceText.color);
            Click("Button Buy sword_1");
            // Without enough gold the description's right button reads "BuyGold" and opens the
            // resource shop titled "NeedGold", with nothing bought.
            Assert.Equal("BuyGold", SceneReferences.GetReference<ItemDescrWindowRefs>().button2Text.text);
            Click("DescriptionRight");
            Assert.True(Shown<ResourceShopWindowRefs>());
            Assert.Equal("NeedGold", SceneReferences.GetReference<ResourceShopWindowRefs>().windowTitleText.text);
            Assert.Equal(50, GameState.saveData.goldQuantity);
            Assert.Empty(Inventory.ItemsOnCharacter);
            Click("Back");

            Category("Consumables");
            Click("Button Buy small_speed_scroll");
            Click("DescriptionRight");
            // Without enough crystals the same button opens the resource shop titled "Crystals",
            // and no scroll is added.
            Assert.Equal("Crystals", SceneReferences.GetReference<ResourceShopWindowRefs>().windowTitleText.text);
            Assert.True(Shown<ResourceShopWindowRefs>());
            Assert.Equal(1, GameState.saveData.crystalsQuantity);
            Assert.Equal(0, Inventory.GetItemAmount(201));
        }

        #endregion

        #region J21 Crystals

        [Fact]
        public void CrystalShopGrantsTheVideoRewardAndOnlyPaidPacks()
        {
            LaunchToTavern(new SaveData { crystalsQuantity = 10 });
            Click("BuyCrystals");
            Assert.True(Shown<ResourceShopWindowRefs>());

            Click("ButtonBuyCrystalsVideo");
            // The video gives 1 crystal; the offerwall gives none.
            Assert.Equal(11, GameState.saveData.crystalsQuantity);
            Click("ButtonBuyCrystalsOfferwall");
            Assert.Equal(11, GameState.saveData.crystalsQuantity);

            Click("ButtonBuyCrystals1");
            Assert.Equal(11, GameState.saveData.crystalsQuantity);
            // An unaccepted pack adds nothing and is recorded as not paid.
            Assert.Equal(("crystals_pack_1", false), UnityPurchasing.Purchases.Last());

            UnityPurchasing.AcceptNextPurchaseForTest();
            Click("ButtonBuyCrystals1");
            // Pack 1, once accepted, gives 20 crystals (11 to 31) and is recorded as paid.
            Assert.Equal(31, GameState.saveData.crystalsQuantity);
            Assert.Equal(("crystals_pack_1", true), UnityPurchasing.Purchases.Last());
        }

        [Fact]
        public void PaidPackIsGrantedAfterTheTavernIsLoadedAgain()
        {
            LaunchToTavern(new SaveData { crystalsQuantity = 10 });
            Click("BuyCrystals");
            Click("ButtonBuyCrystals1");
            Click("Back");
            var tavern = MasterSingleton<GameManager_Master>.Instance;
            // GoToLevelSelect reloads the tavern; the wait is for a new GameManager_Master
            // instance, which shows the tavern was built again.
            Click("GoToLevelSelect", 0f);
            Assert.True(Host.WaitUntil(() => MasterSingleton<GameManager_Master>.Instance != null
                && !ReferenceEquals(MasterSingleton<GameManager_Master>.Instance, tavern), 10f), "the tavern was not loaded again");
            Host.Wait(1f);
            Assert.Equal(3, Scene);
            Click("BuyCrystals");

            UnityPurchasing.AcceptNextPurchaseForTest();
            Click("ButtonBuyCrystals2");
            // After the reload an accepted pack 2 adds 50 (10 to 60), so purchases still grant on
            // the rebuilt tavern.
            Assert.Equal(60, GameState.saveData.crystalsQuantity);
        }

        #endregion

        #region J22 Remove ads

        [Fact]
        public void RemoveAdsIsRefusedUnpaidThenKeptWhenPaid()
        {
            string path = LaunchToTavern(new SaveData());
            Click("GoToSettingsMenu");
            var removeAds = SceneReferences.GetReference<SettingsWindowRefs>().removeAdsButton;

            // Restoring purchases with none accepted, then an unpaid RemoveAds, leaves ads on and
            // the button usable.
            Click("RestorePurchaces");
            Click("RemoveAds");
            Assert.False(GameState.saveData.adsRemoved);
            Assert.True(removeAds.Interactable);

            UnityPurchasing.AcceptNextPurchaseForTest();
            Click("RemoveAds");
            Assert.True(GameState.saveData.adsRemoved);
            Assert.Equal("AdsRemovedTitle", Text("titleText"));
            // A paid removal sets adsRemoved, shows the AdsRemovedTitle dialog and makes the
            // button no longer interactable.
            Assert.False(removeAds.Interactable);

            // The relaunch on the same folder keeps the removal, and starting an episode shows no
            // more ads than before.
            LaunchToTavern(null, path: path);
            Assert.True(GameState.saveData.adsRemoved);
            Assert.False(SceneReferences.GetReference<SettingsWindowRefs>().removeAdsButton.Interactable);
            int shown = Tapdaq.AdManager.Shown.Count;
            PlayEpisode1();
            Assert.Equal(shown, Tapdaq.AdManager.Shown.Count);
        }

        #endregion

        #region J23 Inventory

        [Fact]
        public void InventoryDescribesSellsEquipsAndMovesItems()
        {
            // Slot 5 holds one of item 23 (armor_3) and slot 6 three herbs of 301; slots 0 to 4
            // are the character's.
            LaunchToTavern(new SaveData { goldQuantity = 100, itemIDs = new[] { -1, -1, -1, -1, -1, 23, 301 }, quantity = new[] { 0, 0, 0, 0, 0, 1, 3 } });
            Click("GoToInventoryMenu");
            Assert.True(Shown<InventoryWindowRefs>());

            Assert.True(Host.TapItem(6));
            Host.Wait(0.5f);
            Assert.True(Shown<ItemDescrWindowRefs>());
            Assert.Equal("herb sage", Text("titleText"));
            Click("DescriptionLeft");
            // Selling one herb pays 2 gold and leaves two.
            Assert.Equal(102, GameState.saveData.goldQuantity);
            Assert.Equal(2, Inventory.GetItemAmount(301));

            int health = Inventory.BonusHealth;
            // Dragging the armor into character slot 1 equips it, adds its health to the bonus and
            // saves item 23 at index 1.
            Assert.True(Host.DragItem(5, 1));
            Assert.Equal("armor_3", Inventory.ItemsOnCharacter.Single().slug);
            Assert.Equal(health + ItemsDatabase.FetchItemByID(23).health, Inventory.BonusHealth);
            Assert.Equal(23, GameState.saveData.itemIDs[1]);

            // Dragging the herb stack to slot 20 empties slot 6 and saves 301 at index 20.
            Assert.True(Host.DragItem(6, 20));
            Assert.Null(ItemIn(6));
            Assert.Equal("herb_sage", ItemIn(20).name);
            Assert.Equal(301, GameState.saveData.itemIDs[20]);
        }

        [Fact]
        public void ItemsStayWhenDroppedOnAWrongSlotAndSellingTheLastBaseSlotKeepsIt()
        {
            var ids = Enumerable.Repeat(-1, 40).ToArray();
            ids[6] = 23;
            ids[39] = 301;
            LaunchToTavern(new SaveData { itemIDs = ids, quantity = ids.Select(id => id < 0 ? 0 : 1).ToArray() });
            Click("GoToInventoryMenu");

            // Neither the herb nor the armor fits character slot 0, so both stay where they were
            // and nothing is equipped.
            Assert.True(Host.DragItem(39, 0));
            Assert.True(Host.DragItem(6, 0));
            Assert.Empty(Inventory.ItemsOnCharacter);
            Assert.Equal("herb_sage", ItemIn(39).name);
            Assert.Same(Slot(6).transform, ItemIn(6).transform.parent);

            Assert.True(Host.TapItem(39));
            Host.Wait(0.5f);
            Click("DescriptionLeft");
            // Selling the only herb from the last slot pays 2 gold, and the inventory keeps all 40
            // slots in the save and in the UI.
            Assert.Equal(2, GameState.saveData.goldQuantity);
            Assert.Null(ItemIn(39));
            Assert.Equal(40, GameState.saveData.itemIDs.Length);
            Click("Back");
            Click("GoToInventoryMenu");
            Assert.Equal(40, InventoryUI.slots.Count);
        }

        [Fact]
        public void ItemBoughtAfterSellingTheLastOfAStackShowsInTheInventory()
        {
            LaunchToTavern(new SaveData { goldQuantity = 1000, itemIDs = new[] { -1, -1, -1, -1, -1, 301 }, quantity = new[] { 0, 0, 0, 0, 0, 1 } });
            Click("GoToInventoryMenu");
            Assert.True(Host.TapItem(5));
            Host.Wait(0.5f);
            Click("DescriptionLeft");
            Click("Back");
            Click("GoToShopMenu");
            Click("Button Buy sword_1");
            Click("DescriptionRight");
            Click("Back");
            Click("GoToInventoryMenu");
            // The bought sword still appears in character slot 3 after a herb stack's last item
            // was sold.
            Assert.Equal("sword_1", ItemIn(3)?.name);
        }

        #endregion

        #region J24 Alchemy

        [Fact]
        public void AlchemyListsOpenedRecipesAndCraftsFromHerbsOrCrystals()
        {
            // Two herbs of 301 and 3 crystals; recipe 402 is opened by the save, next to 401.
            var data = new SaveData { crystalsQuantity = 3, itemIDs = new[] { -1, -1, -1, -1, -1, 301 }, quantity = new[] { 0, 0, 0, 0, 0, 2 } };
            data.openedAlchemyRecipes.Add(new RecipeCraftData(402));
            LaunchToTavern(data);
            Click("GoToAlchemyMenu");
            Assert.Equal(new[] { "Recipe Button 401", "Recipe Button 402" }, Host.Visible<RecipeButton>().Select(b => b.name).OrderBy(n => n));
            // Recipe 401, making item 101, is selected when the window opens, and its herb slot
            // shows 2 of 2.
            Assert.Equal(101, MasterSingleton<Alchemy_Master>.Instance.GetComponent<Alchemy_RecipeSelect>().selectedAlchemyRecipe.itemResult.itemID);

            var window = SceneReferences.GetReference<AlchemyWindowRefs>();
            Assert.Equal("<color=white> 2<color=white> / 2", window.herbSlot1.amountText.text);

            Click("Recipe Button 402");
            Assert.Equal(102, MasterSingleton<Alchemy_Master>.Instance.GetComponent<Alchemy_RecipeSelect>().selectedAlchemyRecipe.itemResult.itemID);
            Assert.Equal("<color=white> 1<color=white> / 2", window.herbSlot1.amountText.text);
            // For 402 the first herb shows 1 of 2 and the missing second herb is shown in red.
            Assert.Equal("<color=red> 2<color=white> / 0", window.herbSlot2.amountText.text);
            Click("Recipe Button 401");

            Click("Craft", 2f);
            // The first craft of 401 uses both herbs, makes one 101 and counts one craft.
            Assert.Equal(0, Inventory.GetItemAmount(301));
            Assert.Equal(1, Inventory.GetItemAmount(101));
            Assert.Equal(1, GameState.saveData.openedAlchemyRecipes.Single(r => r.recipeID == 401).craftCount);

            Click("Craft", 2f);
            // With no herbs left the second craft costs 2 crystals (3 to 1).
            Assert.Equal(1, GameState.saveData.crystalsQuantity);
            Assert.Equal(2, Inventory.GetItemAmount(101));
            Assert.Equal(2, GameState.saveData.openedAlchemyRecipes.Single(r => r.recipeID == 401).craftCount);

            Click("Craft", 2f);
            // With 1 crystal the third craft opens the resource shop and makes nothing.
            Assert.True(Shown<ResourceShopWindowRefs>());
            Assert.Equal(1, GameState.saveData.crystalsQuantity);
            Assert.Equal(2, Inventory.GetItemAmount(101));
        }

        #endregion

        #region J28 Potion slot

        /// <summary>Plays episode 1 from the tavern and waits for its prepare window.</summary>
        static void PlayEpisode1()
        {
            Click("Play");
            Click("Episode1", 0f);
            // Scene 5 with the BuyPotionSlot button shows the prepare window is ready.
            Assert.True(Host.WaitUntil(() => Scene == 5 && Host.Visible<UIButton>().Any(b => b.buttonName == "BuyPotionSlot"), 15f), "no prepare window");
        }

        [Fact]
        public void PrepareWindowBuysAPotionSlotWithCrystals()
        {
            LaunchToTavern(new SaveData { crystalsQuantity = 100 });
            PlayEpisode1();
            int slots = Host.Visible<PotionBarSlot>().Count();

            Click("BuyPotionSlot");
            // The slot costs 40 crystals: 100 becomes 60, the bar grows from 4 to 5 and the new
            // length is written to the saved JSON.
            Assert.Contains(">40<", Text("confirmationText"));
            Click("DialogLeft");
            Assert.Equal(5, GameState.saveData.potionBarLength);
            Assert.Equal(60, GameState.saveData.crystalsQuantity);
            Assert.Equal(slots + 1, Host.Visible<PotionBarSlot>().Count());
            Assert.Contains("\"potionBarLength\":5", PlayerPrefsHelper.GetString(GamePrefs.SaveString));
        }

        [Fact]
        public void PotionSlotWithoutCrystalsOpensTheCrystalShopThenTheDialogAgain()
        {
            LaunchToTavern(new SaveData { crystalsQuantity = 30 });
            PlayEpisode1();
            Click("BuyPotionSlot");
            Click("DialogLeft");
            // With 30 crystals the buy opens the crystal shop instead, and the bar stays at 4.
            Assert.True(Shown<ResourceShopWindowRefs>());
            Assert.Equal(4, GameState.saveData.potionBarLength);

            UnityPurchasing.AcceptNextPurchaseForTest();
            Click("ButtonBuyCrystals1");
            Click("Back", 1f);
            Assert.True(Shown<ConfirmationWindowRefs>());
            Click("DialogLeft");
            Assert.Equal(5, GameState.saveData.potionBarLength);
            // The accepted pack adds 20 (30 to 50); after Back the dialog is shown again, and
            // buying the slot leaves 10.
            Assert.Equal(10, GameState.saveData.crystalsQuantity);
        }

        #endregion
    }
}
