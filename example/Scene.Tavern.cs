// The host's part: the Tavern scene's objects and their inspector values (the menu between runs: resource bar,
// menu buttons, shop, inventory, alchemy, daily quests, daily reward and wheel, settings, the episode choice).
using System.Linq;
using DoozyUI;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        static void Tavern()
        {
            // The kit is passed to every builder below, and kit.End at the bottom closes the
            // scene, so anything added to the Tavern must be added between these two calls.
            var kit = SceneKit.Begin("Tavern");
            TavernArt(kit);
            ResourceBar(kit);
            // The panel is built early because later steps hang children and listeners on its
            // buttons: the inventory and alchemy links, the quests listener, the settings button,
            // the Play button and the alchemy tutorial's target.
            var panel = ButtonsPanel(kit);

            ShopWindow(kit);
            Common.ResourceShopWindow(kit);
            var inventory = Common.InventoryWindow(kit);
            // The inventory and alchemy buttons are tied to their windows through Common.Opens,
            // using the UIElement each window builder stores on its refs.
            Common.Opens(panel.inventoryButton.inventoryButton, inventory.inventoryWindow);
            var alchemy = AlchemyWindow(kit);
            Common.Opens(panel.alchemyButton.alchemyButton, alchemy.alchemyWindow);
            var quests = QuestsWindow(kit);
            // The quests button goes another way: its click calls
            // StaticFunctions.AddNavigationHistory with the quests window's UIElement.
            panel.questButton.OnClick.AddListener(() => StaticFunctions.AddNavigationHistory(quests.questsWindow));
            var settings = Common.SettingsWindow(kit);
            // The settings button is made here and not in ButtonsPanel because it needs
            // settings.settingsWindow, which exists only after SettingsWindow has run. It is
            // parented to panel.transform, so it sits with the other menu buttons.
            Common.Opens(Common.Button("GoToSettingsMenu", panel.transform, "Settings"), settings.settingsWindow);
            var replayIntro = Common.Button("ReplayIntro", settings.transform, "Intro");
            // ReplayIntro is added to the button's own object, and its ShowIntroScene becomes the
            // click listener.
            replayIntro.OnClick.AddListener(replayIntro.gameObject.AddComponent<ReplayIntro>().ShowIntroScene);
            DailyRewardWindow(kit);
            FortuneWheelWindow(kit);
            // EpisodesWindow runs first, since it is the argument, so its "Episodes" child exists
            // when TavernPlay looks it up. With the default episodes = 1, exactly one episode
            // button, "Episode1", is built.
            TavernPlay(EpisodesWindow(kit, panel), panel);
            Common.Dialogs(kit);
            Common.ScreenOverlay(kit);
            // The tutorial GUI is kept so that AlchemyTutorial can parent its tutorial object
            // under it near the end of the build.
            var tutorialGui = TutorialGui(kit);
            Common.LoadOverlay(kit);

            // The inspector's SceneLoadedEvents of the tavern: the daily reward (then the wheel) and the rate-us dialog.
            var gameManager = Common.GameManager(kit,
                () => MasterSingleton<GameManager_Master>.Instance.CallEventShowDailyReward(),
                () => MasterSingleton<GameManager_Master>.Instance.CallEventRateUs());
            var dailyQuests = gameManager.AddComponent<GameManager_DailyQuests>();
            // Inspector.Set takes the field name as a plain string, so the compiler cannot catch a
            // mismatch with the field's real name on GameManager_DailyQuests; the same holds for
            // every Inspector.Set below.
            Inspector.Set(dailyQuests, "questPrefab", QuestPrefab());
            Inspector.Set(dailyQuests, "questParentTransform", gameManager.transform);
            gameManager.AddComponent<GameManager_DailyReward>();
            var wheel = gameManager.AddComponent<GameManager_FortuneWheel>();
            Inspector.Set(wheel, "wheelSound", Common.Clip("Wheel"));
            // WheelRewards returns eight rewards, the same count as the slots FortuneWheelWindow
            // builds.
            wheel.availableRewards = WheelRewards();
            // A single straight curve from (0,0) to (1,1), where output equals input; at time 0.5
            // it gives 0.5.
            wheel.animationCurves.Add(new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            var warnings = gameManager.AddComponent<GameManager_ButtonWarningIcons>();
            // Each warning is given a one-element array of localization terms: one for the shop
            // and one for alchemy.
            Inspector.Set(warnings, "shopNotificationsTerms", new[] { "Unsorted/NewItemsInShop" });
            Inspector.Set(warnings, "alchemyNotificationsTerms", new[] { "Unsorted/CanCraftPotion" });
            gameManager.AddComponent<GameManager_GameQuit>();
            gameManager.AddComponent<GameManager_ResetProgress>();
            TavernCreditsAndPromo(kit, settings, gameManager);

            // Masters after the objects that use them, the shop before the inventory: a scene's objects go in this order.
            Common.Services(kit);
            Common.Shop(kit, withShopWindow: true);
            Common.Inventory(kit);
            Common.Alchemy(kit);
            // The tutorial's only step points at panel.alchemyButton, so the panel must be
            // complete before this call.
            AlchemyTutorial(tutorialGui, panel);
            Common.Prefabs(kit);
            // Ends the scene; nothing may be added to the kit after this.
            kit.End();
        }

        #region Tavern screen

        static void TavernArt(SceneKit kit)
        {
            // The tavern art is a root object. TavernAnimations on it gets an interval of 6 and a
            // spread of 2, and it has two Animator children, Barman and Cat.
            var tavern = Obj("Tavern");
            var animations = tavern.AddComponent<TavernAnimations>();
            Inspector.Set(animations, "animationInterval", 6f);
            Inspector.Set(animations, "intervalSpread", 2f);
            Add<Animator>("Barman", tavern.transform);
            Add<Animator>("Cat", tavern.transform);
            // TavernLight sits on the Lights parent, and the two lights are its children with
            // intensities 3 (Fireplace) and 2 (Candle).
            var lights = Obj("Lights", tavern.transform, typeof(TavernLight));
            Add<Light>("Fireplace", lights.transform).intensity = 3f;
            Add<Light>("Candle", lights.transform).intensity = 2f;

            var title = Common.Text("Title", kit.Canvas, "Melte Van");
            var caption = Common.Button("Caption", kit.Canvas);
            // TavernCaption's targetObjects array holds just one entry, the title text's
            // GameObject.
            Inspector.Set(caption.gameObject.AddComponent<TavernCaption>(), "targetObjects", new[] { title.gameObject });
        }

        /// <summary>Courage (lives) with its timer, gold and crystals, and the buttons that buy them.</summary>
        static void ResourceBar(SceneKit kit)
        {
            // Only the courage side gets a buy button here. Gold and crystals each become a cell
            // component with a "0" text, a particle object and their own "+" button.
            var bar = kit.Refs<ResourceBarRefs>("ResourceBar");
            Common.Button("BuyCourage", bar.transform, "+");

            var gold = Common.Rect("Gold", bar.transform).gameObject.AddComponent<GoldCell>();
            Inspector.Set(gold, "amountText", Common.Text("GoldText", gold.transform, "0"));
            // The particle object carries both ParticleSystemRenderer and ParticleSystem; the
            // ParticleSystem is what is stored.
            Inspector.Set(gold, "goldParticle", Obj("GoldParticle", gold.transform, typeof(ParticleSystemRenderer), typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            Common.Button("BuyGold", gold.transform, "+");

            var crystals = Common.Rect("Crystals", bar.transform).gameObject.AddComponent<CrystalsCell>();
            Inspector.Set(crystals, "amountText", Common.Text("CrystalsText", crystals.transform, "0"));
            // The field name strings follow each class: "goldParticle" on GoldCell,
            // "CrystalsParticle" on CrystalsCell.
            Inspector.Set(crystals, "CrystalsParticle", Obj("CrystalsParticle", crystals.transform, typeof(ParticleSystemRenderer), typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            Common.Button("BuyCrystals", crystals.transform, "+");
        }

        /// <summary>The menu buttons; the shop and alchemy buttons carry a warning icon (a Notification object holding its text).</summary>
        static ButtonsPanelRefs ButtonsPanel(SceneKit kit)
        {
            // Each menu button follows one pattern: the button's object also gets a refs
            // component, which points back to the button and is stored on the panel.
            var panel = kit.Register(Add<ButtonsPanelRefs>("ButtonsPanel", kit.Canvas));
            var shop = Common.Button("GoToShopMenu", panel.transform, "Shop");
            panel.shopButton = shop.gameObject.AddComponent<ShopButtonRefs>();
            panel.shopButton.shopButton = shop;
            // Only the shop and alchemy buttons get a "Notification" child holding a
            // NotificationText.
            panel.shopButton.notificationText = Common.Text("NotificationText", Obj("Notification", shop.transform).transform);
            var inventory = Common.Button("GoToInventoryMenu", panel.transform, "Inventory");
            panel.inventoryButton = inventory.gameObject.AddComponent<InventoryButtonRefs>();
            panel.inventoryButton.inventoryButton = inventory;
            var alchemy = Common.Button("GoToAlchemyMenu", panel.transform, "Alchemy");
            panel.alchemyButton = alchemy.gameObject.AddComponent<AlchemyButtonRefs>();
            panel.alchemyButton.alchemyButton = alchemy;
            panel.alchemyButton.notificationText = Common.Text("NotificationText", Obj("Notification", alchemy.transform).transform);
            // The quests button is stored as a plain Button, with no refs component.
            panel.questButton = Common.Button("GoToQuestsMenu", panel.transform, "Quests");
            // "Play" (the episode choice, J19) is added by TavernPlay; this is the scene change the scripts already have.
            Common.Button("GoToLevelSelect", panel.transform, "Level select");
            return panel;
        }

        #endregion

        #region Windows

        static ShopWindowRefs ShopWindow(SceneKit kit)
        {
            var window = kit.Window<ShopWindowRefs>("ShopWindow");
            window.shopWindow = window.GetComponent<UIElement>();
            window.shopCategoriesGrid = Common.Rect("Categories", window.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            var scroll = Common.Rect("Category Content", window.transform, typeof(ScrollRect));
            window.categoryContentScroll = scroll.GetComponent<ScrollRect>();
            window.shopContentGridTransform = Common.Rect("Content", scroll, typeof(HorizontalLayoutGroup));
            window.shopContentGrid = window.shopContentGridTransform.GetComponent<HorizontalLayoutGroup>();
            // Without this assignment the ScrollRect would have no content to move; with it,
            // scrolling shifts the horizontal row that is built as the scroll's child.
            window.categoryContentScroll.content = window.shopContentGridTransform;
            window.buttonScrollLeft = Common.Button("ShopScrollLeft", window.transform, "<");
            window.buttonScrollRight = Common.Button("ShopScrollRight", window.transform, ">");
            Common.BackButton(window.transform);
            return window;
        }

        static AlchemyWindowRefs AlchemyWindow(SceneKit kit)
        {
            var window = kit.Window<AlchemyWindowRefs>("AlchemyWindow");
            window.alchemyWindow = window.GetComponent<UIElement>();
            // The alchemy window has five slots: one for the crafted potion and four for herbs,
            // each built by AlchemySlot.
            window.craftedPotion = AlchemySlot("Potion", window.transform);
            window.herbSlot1 = AlchemySlot("Herb 1", window.transform);
            window.herbSlot2 = AlchemySlot("Herb 2", window.transform);
            window.herbSlot3 = AlchemySlot("Herb 3", window.transform);
            window.herbSlot4 = AlchemySlot("Herb 4", window.transform);
            (_, window.craftButton, window.craftButtonTop, window.craftButtonText) = Common.DialogButton("Craft", window.transform);
            var scroll = Common.Rect("Recipes", window.transform, typeof(ScrollRect));
            window.recieptsContentScroll = scroll.GetComponent<ScrollRect>();
            window.allRecieptsContentTransform = Common.Rect("Content", scroll, typeof(HorizontalLayoutGroup));
            window.allRecieptsContent = window.allRecieptsContentTransform.GetComponent<HorizontalLayoutGroup>();
            window.recieptsContentScroll.content = window.allRecieptsContentTransform;
            window.buttonScrollLeft = Common.Button("RecipesScrollLeft", window.transform, "<");
            window.buttonScrollRight = Common.Button("RecipesScrollRight", window.transform, ">");
            Common.BackButton(window.transform);
            return window;
        }

        /// <summary>An alchemy slot: the item (Item_Master, Item_Data, Item_Input) holds the images; the amount sits in its own panel.</summary>
        static AlchemySlot AlchemySlot(string name, Transform parent)
        {
            var slot = Common.Rect(name, parent).gameObject.AddComponent<AlchemySlot>();
            var item = Common.Rect("Item", slot.transform, typeof(CanvasGroup), typeof(Item_Master), typeof(Item_Data), typeof(Item_Input));
            // The three images are created as children of Item in the order back, middle, top.
            // Unity UI draws later siblings over earlier ones, so top is drawn last.
            slot.backImage = Common.Rect("Back", item, typeof(Image)).GetComponent<Image>();
            slot.middleImage = Common.Rect("Middle", item, typeof(Image)).GetComponent<Image>();
            slot.topImage = Common.Rect("Top", item, typeof(Image)).GetComponent<Image>();
            // The amount panel is a sibling of Item under the slot, not a child of the item.
            slot.amountText = Common.Text("Amount", Common.Rect("Amount Panel", slot.transform));
            return slot;
        }

        static QuestsWindowRefs QuestsWindow(SceneKit kit)
        {
            var window = kit.Window<QuestsWindowRefs>("QuestsWindow");
            window.questsWindow = window.GetComponent<UIElement>();
            // Enumerable.Range(1, 5) yields 1 to 5, giving "Quest 1" through "Quest 5". Each
            // QuestRefs is passed through Common.Deep before it goes into the array.
            window.quests = Enumerable.Range(1, 5).Select(i => Common.Deep(Add<QuestRefs>("Quest " + i, window.transform))).ToArray();
            Common.BackButton(window.transform);
            return window;
        }

        /// <summary>A daily quest (GameManager_DailyQuests spawns five): the quest kinds of the tavern stay disabled until
        /// Quest_Config enables the one the quest names; the run quests (gold, miles, ...) count in the level scenes.</summary>
        static Quest_Master QuestPrefab()
        {
            var go = Common.Prefab("Quest", typeof(Quest_Master), typeof(Quest_Config), typeof(Quest_UpdateUI), typeof(Quest_CraftPotions));
            // Quest_CraftPotions starts disabled.
            go.GetComponent<Quest_CraftPotions>().enabled = false;
            var ui = go.GetComponent<Quest_UpdateUI>();
            // BlankSprite gives both check-mark fields sprites named after them.
            ui.checkMarkCompleted = BlankSprite("CheckMarkCompleted");
            ui.checkMarkFailed = BlankSprite("CheckMarkFailed");
            return go.GetComponent<Quest_Master>();
        }

        static void DailyRewardWindow(SceneKit kit)
        {
            var window = kit.Window<DailyRewardWindowRefs>("DailyRewardWindow");
            window.dailyRewardWindow = window.GetComponent<UIElement>();
            // Today's gold and crystal texts share one "Today" rect.
            var today = Common.Rect("Today", window.transform);
            window.todayGoldText = Common.Text("TodayGold", today);
            window.todayCrystalText = Common.Text("TodayCrystals", today);
            // Tomorrow's texts sit three levels down: Tomorrow Panel, then Tomorrow Row, then
            // Tomorrow.
            var tomorrow = Common.Rect("Tomorrow", Common.Rect("Tomorrow Row", Common.Rect("Tomorrow Panel", window.transform)));
            window.tomorrowGoldText = Common.Text("TomorrowGold", tomorrow);
            window.tomorrowCrystalText = Common.Text("TomorrowCrystals", tomorrow);
            window.daysLeftText = Common.Text("DaysLeft", window.transform);
            // The window's closeButton is the "Claim" button.
            window.closeButton = Common.Button("ClaimDailyReward", window.transform, "Claim");
        }

        /// <summary>The wheel: eight slots, each an image with an item (Item_Master, Item_Data) as its first child.</summary>
        static void FortuneWheelWindow(SceneKit kit)
        {
            var window = kit.Window<FortuneWheelWindowRefs>("FortuneWheelWindow");
            window.wheelImage = Common.Rect("Wheel", window.transform, typeof(Image)).GetComponent<Image>();
            // The slots are children of the wheel image's transform, so any rotation of the wheel
            // image carries the slots with it.
            window.slotsParent = Common.Rect("Slots", window.wheelImage.transform);
            // i runs from 0 to 7, naming the slots "Slot 0" through "Slot 7"; each slot gets an
            // "Item" child with Item_Master and Item_Data.
            for (int i = 0; i < 8; i++)
            {
                var slot = Common.Rect("Slot " + i, window.slotsParent, typeof(Image));
                Common.Rect("Item", slot, typeof(Item_Master), typeof(Item_Data));
            }
            window.spinButton = Common.Button("Spin", window.transform, "Spin");
        }

        /// <summary>
        /// Four gold rewards (50, 100, 200, 500), two crystal rewards (1, 2), one courage and one
        /// random potion item of level 1, for eight in all.
        /// </summary>
        static System.Collections.Generic.List<Reward> WheelRewards() => new System.Collections.Generic.List<Reward>
        {
            new Reward { rewardType = RewardTypes.Gold, amount = 50 },
            new Reward { rewardType = RewardTypes.Crystals, amount = 1 },
            new Reward { rewardType = RewardTypes.Gold, amount = 100 },
            new Reward { rewardType = RewardTypes.Courage, amount = 1 },
            new Reward { rewardType = RewardTypes.Gold, amount = 200 },
            new Reward { rewardType = RewardTypes.Crystals, amount = 2 },
            new Reward { rewardType = RewardTypes.Items, amount = 1, randomItemType = ItemTypes.Potion, randomItemLevel = 1 },
            new Reward { rewardType = RewardTypes.Gold, amount = 500 },
        };

        /// <summary>The episode choice (J19). Its episode buttons (EpisodeButtonRefs) and level buttons go into "Episodes";
        /// the button that shows the panel goes into the buttons panel.</summary>
        static EpisodesWindowRefs EpisodesWindow(SceneKit kit, ButtonsPanelRefs panel)
        {
            var window = kit.Window<EpisodesWindowRefs>("EpisodesPanel");
            window.episodesPanel = window.GetComponent<UIElement>();
            // Both the UIElement and the CanvasGroup are read with GetComponent, so they must
            // already be on the window object when kit.Window returns it.
            window.episodesPanelCanvasGroup = window.GetComponent<CanvasGroup>();
            window.titleText = Common.Text("Title", window.transform, "Episodes");
            // "Episodes" is created empty. TavernPlay later finds it by name with transform.Find
            // and puts the episode buttons into it, falling back to the window itself if it is
            // absent.
            Common.Rect("Episodes", window.transform);
            Common.BackButton(window.transform);
            return window;
        }

        #endregion

        #region Tutorial

        static TutorialGUIRefs TutorialGui(SceneKit kit)
        {
            var gui = kit.Refs<TutorialGUIRefs>("TutorialsGUI");
            gui._tutorialGestureImages = Add<Animator>("Gesture", gui.transform);
            // The gesture animator and the text panel both start inactive.
            gui._tutorialGestureImages.gameObject.SetActive(false);
            gui._tutorialTextPanel = Common.Rect("Text Panel", gui.transform);
            gui._tutorialTextPanel.gameObject.SetActive(false);
            // The tutorial text is a child of the text panel, so it is hidden and shown along with
            // it.
            gui._tutorialText = Common.Text("TutorialText", gui._tutorialTextPanel);
            return gui;
        }

        /// <summary>The alchemy tutorial (Tutorial_Name "Alchemy"): one step, pointing at the alchemy button; Alchemy_Tutorial
        /// moves past it when the alchemy window has opened, which finishes the tutorial.</summary>
        static void AlchemyTutorial(TutorialGUIRefs gui, ButtonsPanelRefs panel)
        {
            // The tutorial object sits under the tutorial GUI and carries both Tutorial_Name and
            // Tutorial_Master.
            var go = Obj("Alchemy Tutorial", gui.transform, typeof(Tutorial_Name), typeof(Tutorial_Master));
            go.GetComponent<Tutorial_Name>().tutorialName = "Alchemy";
            var master = go.GetComponent<Tutorial_Master>();
            // The one step's target is the alchemy button's transform, and its text is given as
            // the localization term "Tutorial/AlchemyButton".
            master.steps.Add(new Tutorial_Master.TutorialStep { target = panel.alchemyButton.transform, textTerm = "Tutorial/AlchemyButton" });
        }

        #endregion
    }
}
