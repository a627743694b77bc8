// The host's part shared by the tavern and the level scenes: what both kinds of Unity scene hold (SceneReferences
// with the refs, the canvas and its windows, GameManager_Master with its shared parts, the shop, inventory and
// alchemy masters, the prefab container) and the inspector values the scripts read.
//
// A scene builder calls, in this order:
//   var kit = SceneKit.Begin("Level");        // SceneReferences first, cameras, event system, "MasterCanvas"
//   Common.LoadOverlay(kit); Common.ScreenOverlay(kit); Common.Dialogs(kit); Common.SettingsWindow(kit); ...
//   windows and refs of its own: kit.Window<T>(name) / kit.Refs<T>(name, parent)
//   var gm = Common.GameManager(kit, sceneLoadedEvents); then its own GameManager_* parts: gm.AddComponent<...>()
//   Common.Inventory(kit); Common.Shop(kit, ...); Common.Alchemy(kit); Common.Services(kit);
//   var prefabs = Common.Prefabs(kit); Common.AddPrefab(prefabs, PrefabNames.X, prefab) for its own prefabs
//   kit.End();                                 // hands SceneReferences its _references
using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    /// <summary>Host-side wiring the DoozyUI inspector gave a scene (button listeners, back key): on while the scene lives.</summary>
    public class SceneWiring : MonoBehaviour
    {
        internal Action enable, disable;

        void OnEnable() => enable?.Invoke();

        void OnDisable() => disable?.Invoke();
    }

    /// <summary>One scene under construction: SceneReferences (made first), the cameras, the canvas, and the refs it collects.</summary>
    public sealed class SceneKit
    {
        public SceneReferences References { get; private set; }
        public Transform Canvas { get; private set; }
        public Camera MainCamera { get; private set; }
        public Camera UICamera { get; private set; }
        readonly List<AutoReferencerBase> refs = new List<AutoReferencerBase>();

        public static SceneKit Begin(string sceneName)
        {
            var kit = new SceneKit();
            kit.References = Add<SceneReferences>("SceneReferences");
            kit.MainCamera = Add<Camera>("Main Camera");
            kit.MainCamera.gameObject.tag = "MainCamera";
            kit.MainCamera.orthographic = true;
            kit.UICamera = Add<Camera>("UI Camera");
            Add<EventSystem>("EventSystem");
            kit.Canvas = Obj("MasterCanvas", null, typeof(RectTransform), typeof(Canvas)).transform;
            var cameras = kit.Register(Add<CamerasRefs>("Cameras"));
            cameras.backgroundCamera = kit.MainCamera;
            cameras.uiCamera = kit.UICamera;
            return kit;
        }

        /// <summary>Gives the refs' fields left unset blank objects and hands SceneReferences every refs object collected
        /// (call at the end of the build, before Awake).</summary>
        public void End()
        {
            foreach (var reference in refs)
            {
                Common.Deep(reference);
            }
            References._references = refs.ToArray();
        }

        public T Register<T>(T reference) where T : AutoReferencerBase
        {
            refs.Add(reference);
            return reference;
        }

        public T Get<T>() where T : AutoReferencerBase => refs.OfType<T>().FirstOrDefault();

        /// <summary>A refs object (under the canvas unless a parent is given), registered; End gives its unset fields blanks.</summary>
        public T Refs<T>(string name, Transform parent = null) where T : AutoReferencerBase =>
            Register(Common.Rect(name, parent ?? Canvas).gameObject.AddComponent<T>());

        /// <summary>A window: a hidden UIElement named NAME with its refs on the same object, registered.</summary>
        public T Window<T>(string name, Transform parent = null) where T : AutoReferencerBase
        {
            var element = Common.Window(name, parent ?? Canvas);
            return Register(element.gameObject.AddComponent<T>());
        }
    }

    public static class Common
    {
        #region Blanks and UI pieces

        /// <summary>Builder.Fill, then the same for the project's components it created (nested refs, item images);
        /// a blank item (Item_Data) gets the Item_Master it works with.</summary>
        public static T Deep<T>(T component) where T : Component
        {
            var before = new HashSet<Component>(component.GetComponentsInChildren<Component>(true));
            Fill(component);
            foreach (var c in component.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (before.Contains(c) || c.GetType().Namespace != "MelteVan")
                {
                    continue;
                }
                if (c is Item_Data && c.GetComponent<Item_Master>() == null)
                {
                    c.gameObject.AddComponent<Item_Master>();
                }
                Deep(c);
            }
            return component;
        }

        public static RectTransform Rect(string name, Transform parent, params Type[] components) =>
            (RectTransform)Obj(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray()).transform;

        public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
        {
            var t = Rect(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        /// <summary>A hidden window: the UIElement shows it by name and category.</summary>
        public static UIElement Window(string name, Transform parent)
        {
            var element = Element(name, parent);
            element.gameObject.AddComponent<RectTransform>();
            element.startHidden = true;
            return element;
        }

        /// <summary>A DoozyUI button with a caption.</summary>
        public static UIButton Button(string buttonName, Transform parent, string caption = null)
        {
            var button = Builder.Button(buttonName, parent);
            button.gameObject.AddComponent<RectTransform>();
            if (caption != null)
            {
                Text("Text", button.transform, caption);
            }
            return button;
        }

        /// <summary>The button the DoozyUI inspector set to go back: hides the last window of the navigation history.</summary>
        public static UIButton BackButton(Transform window) => Button(UIManager.BACK_BUTTON_NAME, window, "Back");

        /// <summary>A menu button that shows a window as the DoozyUI inspector set it (added to the navigation history).</summary>
        public static void Opens(UIButton button, UIElement window)
        {
            button.OnClick.AddListener(() =>
            {
                StaticFunctions.AddNavigationHistory(window);
                UIManager.ShowUiElement(window.elementName, window.elementCategory);
            });
        }

        /// <summary>Hides a window and drops its step from the navigation history when it is the last one.</summary>
        public static void Close(UIElement window)
        {
            var last = UINavigation.GetLastItemFromNavigationHistory();
            if (last.hide.Any(p => p.name == window.elementName && p.category == window.elementCategory))
            {
                UINavigation.GetLastItemFromNavigationHistory(true);
            }
            UIManager.HideUiElement(window.elementName, window.elementCategory);
        }

        /// <summary>A dialog button: Button and UIButton on one object, its top image and its text as children.</summary>
        public static (Button button, UIButton uiButton, Image top, TextMeshProUGUI text) DialogButton(string buttonName, Transform parent)
        {
            var ui = Button(buttonName, parent);
            var top = Rect("Top", ui.transform, typeof(Image)).GetComponent<Image>();
            var text = Text("Text", ui.transform);
            return (ui.GetComponent<Button>(), ui, top, text);
        }

        public static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);

        #endregion

        #region Windows both kinds of scene hold

        /// <summary>The load overlay GameManager_LoadScene shows while a scene loads (shown at once when the scene starts).</summary>
        public static LoadOverlayRefs LoadOverlay(SceneKit kit)
        {
            var overlay = kit.Window<LoadOverlayRefs>("LoadOverlay");
            overlay.loadOverlay = overlay.GetComponent<UIElement>();
            overlay.loadOverlayCanvasGroup = overlay.GetComponent<CanvasGroup>();
            overlay.loadOverlay.startHidden = false;
            return overlay;
        }

        /// <summary>The dimming image behind dialogs (GameManager_Overlay).</summary>
        public static ScreenOverlayRefs ScreenOverlay(SceneKit kit)
        {
            var overlay = kit.Refs<ScreenOverlayRefs>("ScreenOverlay");
            overlay.screenOverlay = Rect("Overlay", overlay.transform, typeof(Image)).GetComponent<Image>();
            return overlay;
        }

        /// <summary>The confirmation dialog, the reward window and the item description window.</summary>
        public static void Dialogs(SceneKit kit)
        {
            var confirm = kit.Window<ConfirmationWindowRefs>("ConfirmationWindow");
            (confirm.button1, confirm.uiButton1, confirm.button1Top, confirm.button1Text) = DialogButton("DialogLeft", confirm.transform);
            (confirm.button2, confirm.uiButton2, confirm.button2Top, confirm.button2Text) = DialogButton("DialogRight", confirm.transform);

            var reward = kit.Window<WinRewardWindowRefs>("WinRewardWindow");
            var (continueButton, _, _, continueText) = DialogButton("Continue", reward.transform);
            reward.continueButton = continueButton;
            reward.continueButtonText = continueText;
            continueText.text = "Continue";
            reward.inventoryItem = InventoryItem(Rect("Reward Item", reward.transform));

            ItemDescription(kit);
        }

        /// <summary>The item description window (Shop_ItemDesctiption, Inventory_ItemDesctiption): button1 sells, button2 buys or closes.</summary>
        public static ItemDescrWindowRefs ItemDescription(SceneKit kit)
        {
            var window = kit.Window<ItemDescrWindowRefs>("ItemDescriptionWindow");
            var element = window.GetComponent<UIElement>();
            (window.button1, window.uiButton1, window.button1Top, window.button1Text) = DialogButton("DescriptionLeft", window.transform);
            (window.button2, window.uiButton2, window.button2Top, window.button2Text) = DialogButton("DescriptionRight", window.transform);
            window.uiButton1.OnClick.AddListener(() => Close(element));
            window.uiButton2.OnClick.AddListener(() => Close(element));
            var price = Rect("Price", window.transform);
            window.priceText = Text("PriceText", price);
            window.coinImage = Rect("Coin", price, typeof(Image)).GetComponent<Image>();
            window.itemImages = ItemImages(Rect("Item Images", window.transform).gameObject.AddComponent<ItemImages>());
            BackButton(window.transform);
            return window;
        }

        static ItemImages ItemImages(ItemImages images)
        {
            foreach (var layer in new[] { "backImage", "middleImage", "topImage" })
            {
                Inspector.Set(images, layer, Rect(layer, images.transform, typeof(Image)).GetComponent<Image>());
            }
            return images;
        }

        /// <summary>The settings window with the sound and music switches, remove ads, restore, reset, account buttons.</summary>
        public static SettingsWindowRefs SettingsWindow(SceneKit kit)
        {
            var window = kit.Window<SettingsWindowRefs>("SettingsWindow");
            window.settingsWindow = window.GetComponent<UIElement>();
            window.soundSwitchButton = Switch("MuteSound", window.transform, "Sound");
            window.musicSwitchButton = Switch("MuteMusic", window.transform, "Music");
            window.removeAdsButton = Button("RemoveAds", window.transform, "Remove ads");
            window.languageButton = Button("Language", window.transform, "Language");
            Button("RestorePurchaces", window.transform, "Restore purchases");
            Button("ResetProgress", window.transform, "Reset progress");
            window.potionPanelPositionDropdown = Rect("potionPanelPositionDropdown", window.transform).gameObject.AddComponent<TMP_Dropdown>();
            window.potionPanelPositionDropdown.AddOptions(new List<string> { "Left", "Right" });

            var account = kit.Refs<AccountWindowRefs>("Account", window.transform);
            account.accountButtonText = Text("Text", Button("GooglePlayGames", account.transform).transform);
            account.achievementsButton = Button("ShowAchievements", account.transform, "Achievements").gameObject;
            account.leaderboardButton = Button("ShowLeaderboard", account.transform, "Leaderboard").gameObject;
            BackButton(window.transform);
            return window;
        }

        static SwitchButton Switch(string buttonName, Transform parent, string caption)
        {
            var button = Button(buttonName, parent, caption);
            var switchButton = button.gameObject.AddComponent<SwitchButton>();
            switchButton.onObject = Obj("On", button.transform);
            switchButton.offObject = Obj("Off", button.transform);
            return switchButton;
        }

        /// <summary>The gold or crystal shop (Shop_Gold, Shop_Crystals fill its grid).</summary>
        public static ResourceShopWindowRefs ResourceShopWindow(SceneKit kit)
        {
            var window = kit.Window<ResourceShopWindowRefs>("ResourceShopWindow");
            window.resourceShopWindow = window.GetComponent<UIElement>();
            window.buttonsGrid = Rect("Buttons", window.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            BackButton(window.transform);
            return window;
        }

        /// <summary>The inventory window: five character slots (each under a frame whose first child is its highlight) and the slot panel.</summary>
        public static InventoryWindowRefs InventoryWindow(SceneKit kit)
        {
            var window = kit.Window<InventoryWindowRefs>("InventoryWindow");
            window.inventoryWindow = window.GetComponent<UIElement>();
            var character = Rect("Character", window.transform);
            foreach (var slot in new[] { "Head", "Body", "Shield", "Sword", "Foot" })
            {
                var frame = Rect(slot + " Frame", character);
                Obj("Highlight", frame).SetActive(false);
                window.slots.Add(Rect(slot + " Slot", frame, typeof(Image), typeof(Inventory_Slot)).GetComponent<Inventory_Slot>());
            }
            window.slotPanel = Rect("Slot Panel", window.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>();
            BackButton(window.transform);
            return window;
        }

        #endregion

        #region Masters

        /// <summary>
        /// GameManager_Master with the parts both kinds of scene use, GameManager_Buttons joined to the UIButtons and the
        /// back key to EventBackButtonClicked; sceneLoadedEvents are the inspector's SceneLoadedEvents. The scene adds its own
        /// parts to the returned object (tavern: daily quests/reward, wheel, quit, reset; level: pause, resurrect, potions ...).
        /// </summary>
        public static GameObject GameManager(SceneKit kit, params UnityAction[] sceneLoadedEvents)
        {
            var go = Obj("GameManager", null, typeof(GameManager_Master));
            var master = go.GetComponent<GameManager_Master>();
            var load = go.AddComponent<GameManager_LoadScene>();
            var events = (UnityEvent)Inspector.Get(load, "SceneLoadedEvents");
            foreach (var call in sceneLoadedEvents)
            {
                events.AddListener(call);
            }
            var buttons = go.AddComponent<GameManager_Buttons>();
            var wiring = go.AddComponent<SceneWiring>();
            wiring.enable = () =>
            {
                UIManager.ButtonClicked += buttons.OnButtonClick;
                UIManager.BackButtonPressed += master.CallEventBackButtonClicked;
            };
            wiring.disable = () =>
            {
                UIManager.ButtonClicked -= buttons.OnButtonClick;
                UIManager.BackButtonPressed -= master.CallEventBackButtonClicked;
            };
            go.AddComponent<GameManager_Overlay>();
            go.AddComponent<GameManager_TimeScale>();
            go.AddComponent<GameManager_Audio>();
            go.AddComponent<GameManager_ConfirmationDialog>();
            Inspector.Set(go.AddComponent<GameManager_Notification>(), "notificationPrefab", Prefab("Notification"));
            go.AddComponent<GameManager_LocalNotifications>();
            go.AddComponent<GameManager_Courage>();
            Inspector.Set(go.AddComponent<GameManager_ShowReward>(), "rewardSound", Clip("Reward"));
            go.AddComponent<GameManager_RecieveReward>();
            var slot = go.AddComponent<GameManager_BuyPotionSlot>();
            slot.oneSlotPrice = 10;
            slot.priceMultiplier = 1;
            go.AddComponent<GameManager_Settings>();
            go.AddComponent<GameManager_ShareAndRate>();
            go.AddComponent<GameManager_RogueBar>();
            go.AddComponent<GameManager_CloudMessaging>();
            return go;
        }

        /// <summary>The scene's analytics and achievements managers (MasterSingletons: one per scene).</summary>
        public static void Services(SceneKit kit)
        {
            Obj("Analytics", null, typeof(Analytics_Master));
            Obj("Achievements", null, typeof(Achievements_Master));
        }

        /// <summary>Inventory_Master with its parts; the welcome items of a new game are the inspector's startingItems.</summary>
        public static Inventory_Master Inventory(SceneKit kit)
        {
            var go = Obj("Inventory", null, typeof(Inventory_Master), typeof(Inventory_Items), typeof(Inventory_UI));
            Inspector.Set(go.GetComponent<Inventory_Items>(), "startingItems", new[] { 301, 301, 101, 201 });
            Inspector.Set(go.AddComponent<Inventory_Gold>(), "goldSound", Clip("Gold"));
            Inspector.Set(go.AddComponent<Inventory_Crystals>(), "crystalSound", Clip("Crystals"));
            go.AddComponent<Inventory_ItemDesctiption>();
            go.AddComponent<Inventory_Bar>();
            return go.GetComponent<Inventory_Master>();
        }

        /// <summary>Shop_Master with the crystal and gold shops, purchases and descriptions; withShopWindow adds the main
        /// shop's categories, items, consumables and the bought-item animation (they need ShopWindowRefs and ButtonsPanelRefs).</summary>
        public static Shop_Master Shop(SceneKit kit, bool withShopWindow)
        {
            var go = Obj("Shop", null, typeof(Shop_Master));
            go.AddComponent<Shop_Gold>().goldPacks = new[]
            {
                Pack(ItemTypes.Gold, "Shop/GoldSmall", Currencies.Crystal, 5, 500, 1),
                Pack(ItemTypes.Gold, "Shop/GoldMedium", Currencies.Crystal, 10, 1200, 1),
                Pack(ItemTypes.Gold, "Shop/GoldBig", Currencies.Crystal, 20, 3000, 1),
            };
            var crystals = go.AddComponent<Shop_Crystals>();
            crystals.crystalPacks = new[]
            {
                Pack(ItemTypes.Crystals, "Shop/CrystalsVideo", Currencies.RewardedVideo, 0, 1, 2, rewarded: true),
                Pack(ItemTypes.Crystals, "Shop/CrystalsOfferwall", Currencies.OfferWall, 0, 0, 2, rewarded: true),
            }.Concat(new[] { 20, 50, 120, 300 }.Select((amount, i) => Pack(ItemTypes.Crystals, $"Shop/Crystals{i + 1}",
                Currencies.RealMoney, 0, amount, 2, product: $"crystals_pack_{i + 1}"))).ToArray();
            go.AddComponent<Shop_IAP>();
            go.AddComponent<Shop_ItemDesctiption>();
            if (withShopWindow)
            {
                go.AddComponent<Shop_Categories>().shopCategoriesImages = new[] { ShopCategories.Items, ShopCategories.Consumables, ShopCategories.Gold }
                    .Select(c => new Shop_Categories.ShopCategoriesImage { shopCategory = c, sprite = BlankSprite(c.ToString()), buttonColor = Color.white })
                    .ToArray();
                go.AddComponent<Shop_Items>();
                go.AddComponent<Shop_Consumables>();
                go.AddComponent<Shop_Animate>();
            }
            return go.GetComponent<Shop_Master>();
        }

        static ShopItem Pack(ItemTypes type, string term, Currencies currency, int price, int amount, int spriteIndex,
            bool rewarded = false, string product = null) => new ShopItem
        {
            itemType = type, nameTerm = term, currency = currency, price = price, amount = amount, textSpriteIndex = spriteIndex,
            isRewardedItem = rewarded, googleProductId = product, sprite = BlankSprite(term), item = new Item()
        };

        /// <summary>Alchemy_Master with its parts (the start recipe is opened for a new game).</summary>
        public static Alchemy_Master Alchemy(SceneKit kit)
        {
            var go = Obj("Alchemy", null, typeof(Alchemy_Master), typeof(Alchemy_UI), typeof(Alchemy_RecipeSelect), typeof(Alchemy_Recipes));
            go.GetComponent<Alchemy_Recipes>().startRecipeID = 401;
            var craft = go.AddComponent<Alchemy_Craft>();
            Inspector.Set(craft, "craftSound", Clip("Craft"));
            craft.craftButtonColor = Colors.green;
            craft.craftButtonColorCrystals = Colors.orange;
            go.AddComponent<Alchemy_Tutorial>();
            return go.GetComponent<Alchemy_Master>();
        }

        #endregion

        #region Prefabs

        /// <summary>The prefab container with the prefabs both kinds of scene spawn; a scene adds its own with AddPrefab.</summary>
        public static PrefabContainer Prefabs(SceneKit kit)
        {
            var container = Add<PrefabContainer>("PrefabContainer");
            AddPrefab(container, PrefabNames.ShopButton, ShopButtonPrefab());
            AddPrefab(container, PrefabNames.ShopButtonImage, MakePrefab(Deep(Rect("ShopButtonImage", null).gameObject.AddComponent<ShopButtonImagesRefs>()).gameObject));
            AddPrefab(container, PrefabNames.ShopCategoryElement, ShopCategoryPrefab());
            AddPrefab(container, PrefabNames.InventoryItem, MakePrefab(InventoryItem(Rect("InventoryItem", null)).gameObject));
            var slot = Rect("InventorySlot", null, typeof(Image), typeof(Inventory_Slot));
            Obj("Highlight", slot).SetActive(false);
            AddPrefab(container, PrefabNames.InventorySlot, MakePrefab(slot.gameObject));
            AddPrefab(container, PrefabNames.RecipeButton, RecipeButtonPrefab());
            AddPrefab(container, PrefabNames.HerbAnimation, MakePrefab(Deep(Add<HerbAnimationRefs>("HerbAnimation")).gameObject));
            return container;
        }

        public static void AddPrefab(PrefabContainer container, PrefabNames name, GameObject prefab) =>
            container.prefabs.Add(new PrefabContainer.PrefabEntry { name = name, prefab = prefab });

        /// <summary>Makes a built tree a prefab asset (no lifecycle, found by no Find*; Instantiate clones it).</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            EngineHost.MakePrefab(go);
            return go;
        }

        public static GameObject Prefab(string name, params Type[] components) => EngineHost.CreatePrefab(name, components);

        /// <summary>An inventory item (InventoryItemRefs): Item_Master, Item_Data, input and description, its images, its amount text.</summary>
        public static InventoryItemRefs InventoryItem(RectTransform root)
        {
            var go = root.gameObject;
            go.AddComponent<CanvasGroup>();
            go.AddComponent<Item_Master>();
            var refs = go.AddComponent<InventoryItemRefs>();
            refs.itemData = go.AddComponent<Item_Data>();
            go.AddComponent<Item_Input>();
            go.AddComponent<Item_Description>();
            refs.backImage = Rect("Back", root, typeof(Image)).GetComponent<Image>();
            refs.middleImage = Rect("Middle", root, typeof(Image)).GetComponent<Image>();
            refs.topImage = Rect("Top", root, typeof(Image)).GetComponent<Image>();
            Text("Amount", root);
            return refs;
        }

        static GameObject ShopButtonPrefab()
        {
            var root = Rect("ShopButton", null, typeof(Image), typeof(Button), typeof(UIButton), typeof(ShopButton));
            var button = root.GetComponent<ShopButton>();
            button.rectTransform = root;
            button.uiButton = root.GetComponent<UIButton>();
            button.uiButton.buttonName = "";
            button.button = root.GetComponent<Button>();
            var images = Rect("Item Images", root);
            button.itemImageBack = Rect("Back", images, typeof(Image)).GetComponent<Image>();
            button.itemImageMiddle = Rect("Middle", images, typeof(Image)).GetComponent<Image>();
            button.itemImageTop = Rect("Top", images, typeof(Image)).GetComponent<Image>();
            button.titleText = Text("Title", root);
            button.priceText = Text("PriceText", Rect("Price", root));
            button.notForSale = Rect("NotForSale", root);
            button.notForSaleText = Text("NotForSaleText", button.notForSale);
            button.lockImage = Rect("Lock", root, typeof(Image)).GetComponent<Image>();
            return MakePrefab(root.gameObject);
        }

        static GameObject ShopCategoryPrefab()
        {
            var root = Rect("ShopCategoryElement", null, typeof(Image), typeof(Button), typeof(ShopCategory));
            var category = root.GetComponent<ShopCategory>();
            Inspector.Set(category, "button", root.GetComponent<Button>());
            Inspector.Set(category, "backgroundImage", root.GetComponent<Image>());
            Inspector.Set(category, "icon", Rect("Icon", root, typeof(Image)).GetComponent<Image>());
            var text = Text("Text", root);
            Inspector.Set(category, "textLocalize", text.gameObject.AddComponent<I2.Loc.Localize>());
            return MakePrefab(root.gameObject);
        }

        static GameObject RecipeButtonPrefab()
        {
            var root = Rect("RecipeButton", null, typeof(Image), typeof(Button), typeof(UIButton), typeof(RecipeButton));
            root.GetComponent<UIButton>().buttonName = "";
            var recipe = root.GetComponent<RecipeButton>();
            recipe.itemImageBack = Rect("Back", root, typeof(Image)).GetComponent<Image>();
            recipe.itemImageMiddle = Rect("Middle", root, typeof(Image)).GetComponent<Image>();
            recipe.itemImageTop = Rect("Top", root, typeof(Image)).GetComponent<Image>();
            recipe.itemNameText = Text("Name", root);
            recipe.newMark = Obj("New", root);
            return MakePrefab(root.gameObject);
        }

        #endregion
    }
}
