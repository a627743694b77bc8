/*
 * Keeps the cross-promotion bars from RogueCrossPromo in step with the game's UI. The drawer bar
 * follows the play window and moves out of the way while other full-screen windows cover it. The
 * single-game bar follows the resurrection window, and both bars are hidden when a scene starts
 * loading. Start applies the inspector colours and wires the window animation events, but only if
 * RogueCrossPromo.Instance exists. OnEnable always hooks the scene events, then, when the SDK
 * exists, routes each SDK callback to a handler that logs an analytics event. Each hide records
 * its bar's visibility so that a later conditional show brings the bar back only if it was up.
 */
using DoozyUI;
using RCP;
using UnityEngine;

namespace MelteVan {
    public class GameManager_RogueBar : MonoBehaviour {
        /// <summary>
        /// When true, the drawer is shown each time EventSceneLoaded fires; otherwise a scene load
        /// leaves it hidden until a window shows it.
        /// </summary>
        [SerializeField] protected bool showRogueBarOnStart;
        [SerializeField] protected Color primaryColor;
        [SerializeField] protected Color secondaryColor;
        [SerializeField] protected Color logoColor;
        [SerializeField] protected Color textColor;

        /// <summary>
        /// Blur on the UI camera, switched on only while the more-games screen is open; it stays
        /// null if the camera has no BoxBlur, and every use checks for that.
        /// </summary>
        private BoxBlur boxBlur;
        /// <summary>
        /// Whether the drawer screen was active at the last HideRogueBarDrawer call;
        /// ShowRogueBarDrawer(false) reads it to decide whether to bring the drawer back.
        /// </summary>
        private bool barDrawerVisible;
        /// <summary>
        /// Same role as barDrawerVisible, for the single-game screen and ShowRogueBarSingle(false).
        /// </summary>
        private bool barSingleVisible;

        private void Start() {
            // Without the SDK instance nothing below runs, so boxBlur stays null and no window
            // listeners are added.
            if (RogueCrossPromo.Instance == null) {
                return;
            }

            // Blur starts off so it only covers the screen while more games is open.
            boxBlur = SceneReferences.GetReference<CamerasRefs>().uiCamera.GetComponent<BoxBlur>();
            if (boxBlur != null) {
                boxBlur.enabled = false;
            }

            // Colours are pushed before any listener exists that could show a bar.
            RogueCrossPromo.Instance.SetColorConfiguration(primaryColor, secondaryColor, logoColor, textColor);
            AddListeners();
        }

        private void OnEnable() {
            // These scene hooks are added even when the SDK is absent; the show and hide methods
            // they reach check for the SDK themselves.
            MasterSingleton<GameManager_Master>.Instance.EventLoadScene += HideRogueElements;
            MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded += ShowRogueBarDrawerOnStart;

            MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash += HideRogueElements;

            if (RogueCrossPromo.Instance == null) {
                return;
            }

            // Every += here has a matching -= in OnDisable; keep the two lists in step when adding
            // or removing SDK events.
            RogueCrossPromo.Instance.crosspromo_interstitial_available += Handle_crosspromo_interstitial_available;
            RogueCrossPromo.Instance.crosspromo_interstitial_shown += Handle_crosspromo_interstitial_shown;
            RogueCrossPromo.Instance.crosspromo_interstitial_clicked += Handle_crosspromo_interstitial_clicked;
            RogueCrossPromo.Instance.crosspromo_interstitial_closed += Handle_crosspromo_interstitial_closed;

            RogueCrossPromo.Instance.crosspromo_single_requested += Handle_crosspromo_single_requested;
            RogueCrossPromo.Instance.crosspromo_single_shown += Handle_crosspromo_single_shown;
            RogueCrossPromo.Instance.crosspromo_single_clicked += Handle_crosspromo_single_clicked;
            RogueCrossPromo.Instance.crosspromo_single_closed += Handle_crosspromo_single_closed;

            RogueCrossPromo.Instance.crosspromo_drawer_requested += Handle_crosspromo_drawer_requested;
            RogueCrossPromo.Instance.crosspromo_drawer_Shown += Handle_crosspromo_drawer_shown;
            RogueCrossPromo.Instance.crosspromo_drawer_clicked += Handle_crosspromo_drawer_clicked;
            RogueCrossPromo.Instance.crosspromo_drawer_moregamesclicked += Handle_crosspromo_drawer_moregamesclicked;
            RogueCrossPromo.Instance.crosspromo_drawer_closed += Handle_crosspromo_drawer_closed;

            RogueCrossPromo.Instance.crosspromo_moregames_requested += Handle_crosspromo_moregames_requested;
            RogueCrossPromo.Instance.crosspromo_moregames_shown += Handle_crosspromo_moregames_shown;
            RogueCrossPromo.Instance.crosspromo_moregames_clicked += Handle_crosspromo_moregames_clicked;
            RogueCrossPromo.Instance.crosspromo_moregames_closed += Handle_crosspromo_moregames_closed;
        }
        
        /// <summary>
        /// Wired to EventSceneLoaded; it uses the unconditional show, so the drawer appears
        /// whatever barDrawerVisible recorded.
        /// </summary>
        private void ShowRogueBarDrawerOnStart() {
            if (showRogueBarOnStart) {
                ShowRogueBarDrawer();
            }
        }

        private void OnDisable() {
            // Guarded so that disabling still works when no master instance exists.
            if (MasterSingleton<GameManager_Master>.Instance != null) {
                MasterSingleton<GameManager_Master>.Instance.EventLoadScene -= HideRogueElements;
                MasterSingleton<GameManager_Master>.Instance.EventSceneLoaded -= ShowRogueBarDrawerOnStart;

                MasterSingleton<GameManager_Master>.Instance.EventLoadSceneWithoutSplash -= HideRogueElements;
            }

            if (RogueCrossPromo.Instance == null) {
                return;
            }

            RogueCrossPromo.Instance.crosspromo_interstitial_available -= Handle_crosspromo_interstitial_available;
            RogueCrossPromo.Instance.crosspromo_interstitial_shown -= Handle_crosspromo_interstitial_shown;
            RogueCrossPromo.Instance.crosspromo_interstitial_clicked -= Handle_crosspromo_interstitial_clicked;
            RogueCrossPromo.Instance.crosspromo_interstitial_closed -= Handle_crosspromo_interstitial_closed;

            RogueCrossPromo.Instance.crosspromo_single_requested -= Handle_crosspromo_single_requested;
            RogueCrossPromo.Instance.crosspromo_single_shown -= Handle_crosspromo_single_shown;
            RogueCrossPromo.Instance.crosspromo_single_clicked -= Handle_crosspromo_single_clicked;
            RogueCrossPromo.Instance.crosspromo_single_closed -= Handle_crosspromo_single_closed;

            RogueCrossPromo.Instance.crosspromo_drawer_requested -= Handle_crosspromo_drawer_requested;
            RogueCrossPromo.Instance.crosspromo_drawer_Shown -= Handle_crosspromo_drawer_shown;
            RogueCrossPromo.Instance.crosspromo_drawer_clicked -= Handle_crosspromo_drawer_clicked;
            RogueCrossPromo.Instance.crosspromo_drawer_moregamesclicked -= Handle_crosspromo_drawer_moregamesclicked;
            RogueCrossPromo.Instance.crosspromo_drawer_closed -= Handle_crosspromo_drawer_closed;

            RogueCrossPromo.Instance.crosspromo_moregames_requested -= Handle_crosspromo_moregames_requested;
            RogueCrossPromo.Instance.crosspromo_moregames_shown -= Handle_crosspromo_moregames_shown;
            RogueCrossPromo.Instance.crosspromo_moregames_clicked -= Handle_crosspromo_moregames_clicked;
            RogueCrossPromo.Instance.crosspromo_moregames_closed -= Handle_crosspromo_moregames_closed;
        }

        /// <summary>
        /// Each window lookup is optional: a missing reference just leaves that window unwired, so
        /// scenes without a given window still set up the rest.
        /// </summary>
        private void AddListeners() {
            PlayWindowRefs playWindow = SceneReferences.GetReference<PlayWindowRefs>();
            if (playWindow != null) {
                UIElement element = playWindow.GetComponent<UIElement>();
                // The lambda is needed because ShowRogueBarDrawer has an optional parameter, so
                // its method group cannot become the parameterless UnityAction the event expects.
                // It also picks showAnyway = true, so the play window always brings the drawer up.
                element.OnInAnimationsStart.AddListener(delegate { ShowRogueBarDrawer(); });
                element.OnOutAnimationsStart.AddListener(HideRogueBarDrawer);
            }

            ResourceShopWindowRefs resourceShopWindow = SceneReferences.GetReference<ResourceShopWindowRefs>();
            if (resourceShopWindow != null) {
                // The resource shop covers the drawer: the drawer hides when the shop animates in
                // and reappears after it animates out only if it was visible before.
                AddShowHideDrawerListeners(resourceShopWindow.resourceShopWindow);
            }

            ResurrectionWindowRefs resurrectionWindow = SceneReferences.GetReference<ResurrectionWindowRefs>();
            if (resurrectionWindow != null) {
                UIElement element = resurrectionWindow.GetComponent<UIElement>();
                element.OnInAnimationsStart.AddListener(delegate { ShowRogueBarSingle(); });
                element.OnOutAnimationsStart.AddListener(HideRogueBarSingle);

                // The resource shop can open over the resurrection window, so the single bar gets
                // the same hide-then-conditionally-restore handling as the drawer.
                if (resourceShopWindow != null) {
                    resourceShopWindow.resourceShopWindow.OnInAnimationsStart.AddListener(HideRogueBarSingle);
                    resourceShopWindow.resourceShopWindow.OnOutAnimationsFinish.AddListener(delegate { ShowRogueBarSingle(false); });
                }
            }
            
            ShopWindowRefs shopWindow = SceneReferences.GetReference<ShopWindowRefs>();
            if (shopWindow != null) {
                AddShowHideDrawerListeners(shopWindow.shopWindow);
            }

            InventoryWindowRefs inventoryWindow = SceneReferences.GetReference<InventoryWindowRefs>();
            if (inventoryWindow != null) {
                AddShowHideDrawerListeners(inventoryWindow.inventoryWindow);
            }

            AlchemyWindowRefs alchemyWindow = SceneReferences.GetReference<AlchemyWindowRefs>();
            if (alchemyWindow != null) {
                AddShowHideDrawerListeners(alchemyWindow.alchemyWindow);
            }
            
            QuestsWindowRefs questsWindow = SceneReferences.GetReference<QuestsWindowRefs>();
            if (questsWindow != null) {
                AddShowHideDrawerListeners(questsWindow.questsWindow);
            }
        }

        /// <summary>
        /// Hides the drawer when a window starts animating in, recording its visibility, and
        /// restores it with showAnyway = false after the window finishes animating out. Example: if
        /// the drawer is up when the inventory opens, the flag becomes true and the drawer hides,
        /// then it shows again when the inventory closes. If the drawer was already down, it stays
        /// down. A null element is skipped.
        /// </summary>
        private void AddShowHideDrawerListeners(UIElement element) {
            if (element == null) {
                return;
            }
            element.OnInAnimationsStart.AddListener(HideRogueBarDrawer);
            element.OnOutAnimationsFinish.AddListener(delegate { ShowRogueBarDrawer(false); });
        }

        /// <summary>
        /// Runs when the more-games screen is shown: the drawer gives way and the camera blur is
        /// turned on behind that screen.
        /// </summary>
        private void MoreGamesClicked() {
            HideRogueBarDrawer();
            if (boxBlur != null) {
                boxBlur.enabled = true;
            }
        }

        /// <summary>
        /// Reverse of MoreGamesClicked when more games closes; the drawer is shown unconditionally,
        /// not restored from barDrawerVisible.
        /// </summary>
        private void MoreGamesClosed() {
            ShowRogueBarDrawer();
            if (boxBlur != null) {
                boxBlur.enabled = false;
            }
        }
        
        
        /////////////////////////////////////  Show/Hide: handling   ///////////////////////////////////// 
        
        private void HideRogueElements(int sceneIndex, float loadDelay) {
            // Hides both bars on every scene load so neither carries into the next scene; each
            // hide also records whether its bar was up.
            HideRogueBarDrawer();
            HideRogueBarSingle();
        }

        private void ShowRogueBarDrawer(bool showAnyway = true) {
            // No show after game over or without the SDK; the game-over check reads the master
            // instance, so that instance must exist here.
            if (MasterSingleton<GameManager_Master>.Instance.gameOver ||RogueCrossPromo.Instance == null) {
                return;
            }
            
            // Conditional restore: with showAnyway false, the drawer only returns if the last hide
            // found it active.
            if (!showAnyway && !barDrawerVisible) {
                return;
            }
            
            // The drawer's override rect is reapplied from the settings window's rogueBar before
            // every show.
            RogueCrossPromo.Instance.SetDrawerOverrideRect(SceneReferences.GetReference<SettingsWindowRefs>().rogueBar);
            RogueCrossPromo.Instance.ShowDrawer(0.2f);
        }

        private void HideRogueBarDrawer() {
            if (RogueCrossPromo.Instance == null) {
                return;
            }
            
            // The snapshot is taken before hiding, so the flag reflects whether the drawer was up
            // when the covering window opened; each call overwrites the previous value.
            barDrawerVisible = RogueCrossPromo.Instance.mainScreen.IsActive();
            RogueCrossPromo.Instance.HideDrawer(0.2f);
        }

        /// <summary>
        /// Unlike the drawer, this show has no game-over check.
        /// </summary>
        private void ShowRogueBarSingle(bool showAnyway = true) {
            if (RogueCrossPromo.Instance == null) {
                return;
            }
            
            if (!showAnyway && !barSingleVisible) {
                return;
            }
            
            // Shows the single-game bar at a fixed position vector; unlike the drawer, no override
            // rect is set first.
            RogueCrossPromo.Instance.ShowSingleGame(0.2f, new Vector2(1135f, 0f), -10f);
        }

        private void HideRogueBarSingle() {
            if (RogueCrossPromo.Instance == null) {
                return;
            }
            
            // Same snapshot rule as HideRogueBarDrawer, for the single-game screen.
            barSingleVisible = RogueCrossPromo.Instance.singleScreen.IsActive();
            RogueCrossPromo.Instance.HideSingleGame(0.2f);
        }

        /////////////////////////////////////   Analitics: handling  ///////////////////////////////////// 
        
        private void SendAnalisticsEvent(string analiticsEventName, object param = null) {
            // Any non-null param, whether a string or a boxed int, is sent under the single key
            // "game_id"; a null param, including a null string from the SDK, sends the event with
            // null data.
            if (param != null) {
                var data = new System.Collections.Generic.Dictionary<string, object> {
                    {"game_id", param}
                };

                MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent(analiticsEventName, data);
            } else {
                MasterSingleton<Analytics_Master>.Instance.CallEventSendAnalyticsEvent(analiticsEventName, null);
            }
        }

        /// <summary>
        /// Closing more games restores the drawer and removes the blur before the event is logged.
        /// </summary>
        private void Handle_crosspromo_moregames_closed() {
            MoreGamesClosed();
            SendAnalisticsEvent("crosspromo_moregames_closed");
        }

        private void Handle_crosspromo_moregames_clicked(string param) {
            SendAnalisticsEvent("crosspromo_moregames_clicked", param);
        }

        private void Handle_crosspromo_moregames_shown() {
            // The shown event, not a click, is what hides the drawer and turns on the blur.
            MoreGamesClicked();
            SendAnalisticsEvent("crosspromo_moregames_shown");
        }

        private void Handle_crosspromo_moregames_requested() {
            SendAnalisticsEvent("crosspromo_moregames_requested");
        }

        private void Handle_crosspromo_drawer_closed() {
            SendAnalisticsEvent("crosspromo_drawer_closed");
        }

        private void Handle_crosspromo_drawer_moregamesclicked() {
            SendAnalisticsEvent("crosspromo_drawer_moregamesclicked");
        }

        private void Handle_crosspromo_drawer_clicked(string param) {
            SendAnalisticsEvent("crosspromo_drawer_clicked", param);
        }

        /// <summary>
        /// The int is boxed and still logged under "game_id".
        /// </summary>
        private void Handle_crosspromo_drawer_shown(int param) {
            SendAnalisticsEvent("crosspromo_drawer_shown", param);
        }

        private void Handle_crosspromo_drawer_requested() {
            SendAnalisticsEvent("crosspromo_drawer_requested");
        }

        private void Handle_crosspromo_single_closed() {
            SendAnalisticsEvent("crosspromo_single_closed");
        }

        private void Handle_crosspromo_single_clicked(string param) {
            SendAnalisticsEvent("crosspromo_single_clicked", param);
        }

        private void Handle_crosspromo_single_shown(string param) {
            SendAnalisticsEvent("crosspromo_single_shown", param);
        }

        private void Handle_crosspromo_single_requested() {
            SendAnalisticsEvent("crosspromo_single_requested");
        }

        private void Handle_crosspromo_interstitial_closed(string param) {
            SendAnalisticsEvent("crosspromo_interstitial_closed", param);
        }

        private void Handle_crosspromo_interstitial_clicked(string param) {
            SendAnalisticsEvent("crosspromo_interstitial_clicked", param);
        }

        private void Handle_crosspromo_interstitial_shown(string param) {
            SendAnalisticsEvent("crosspromo_interstitial_shown", param);
        }

        private void Handle_crosspromo_interstitial_available(string param) {
            SendAnalisticsEvent("crosspromo_interstitial_available", param);
        }
    }
}
