/*
 * Wires the settings window to saved state. The remove-ads button is disabled once ads are
 * removed, and the potion-bar dropdown shows the saved position, with any change written back to
 * GameState.saveData. Closing the window saves through SocialManager_Master. Remove-ads purchases
 * and purchase restores both go through Shop_Master, and their callbacks raise the remove-ads
 * event, show a confirmation dialog and disable the button. settingsWindow is looked up in Awake,
 * so it is set before Start and before any callback uses it.
 */
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace MelteVan {
    public class GameManager_Settings : MonoBehaviour {
        [SerializeField] protected bool showRogueBar;
        
        /// <summary>
        /// Product id passed to Shop_Master when buying ad removal.
        /// </summary>
        private const string removeAdsProductId = "remove_ads";
        private SettingsWindowRefs settingsWindow;


        private void Awake() {
            settingsWindow = SceneReferences.GetReference<SettingsWindowRefs>();
            CheckAsserts();
        }

        private void OnEnable() {
            
            // Added on each enable and removed in OnDisable, so repeated enable and disable cycles
            // keep a single subscription per event.
            MasterSingleton<GameManager_Master>.Instance.EventRemoveAdsClicked += RemoveAds;
            MasterSingleton<GameManager_Master>.Instance.RestorePurchases += RestorePurchases;
            MasterSingleton<GameManager_Master>.Instance.EventRemoveAds += KeepAdsRemoved;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }
            MasterSingleton<GameManager_Master>.Instance.EventRemoveAdsClicked -= RemoveAds;
            MasterSingleton<GameManager_Master>.Instance.RestorePurchases -= RestorePurchases;
            MasterSingleton<GameManager_Master>.Instance.EventRemoveAds -= KeepAdsRemoved;
        }

        private void Start() {
            // Order matters: the dropdown value is set before its onValueChanged listener is
            // attached, so loading the saved position does not trigger a write back to saveData.
            UpdateButtonsState();
            AddListeners();
        }

        private void AddListeners() {
            // Saves after every close of the settings window, whether or not anything changed.
            settingsWindow.settingsWindow.OnOutAnimationsFinish.AddListener(delegate {
                Singleton<SocialManager_Master>.Instance.CallEventSaveData();
            });

            settingsWindow.potionPanelPositionDropdown.onValueChanged.AddListener(OnPotionPanelPositionDropdownValueChanged);
        }

        private void CheckAsserts() {
        }

        
        //Methods
        private void UpdateButtonsState() {
            if (GameState.saveData.adsRemoved) {
                DisableButton(settingsWindow.removeAdsButton);
            }

            settingsWindow.facebookReward.gameObject.SetActive(false);
            // The dropdown option index is stored directly as potionBarPosition, so reordering the
            // options changes what saved values mean.
            settingsWindow.potionPanelPositionDropdown.value = GameState.saveData.potionBarPosition;
        }

        private void OnPotionPanelPositionDropdownValueChanged(int index) {
            GameState.saveData.potionBarPosition = index;
        }

        

        /// <summary>
        /// Makes the button non-interactable and passes each child Image colour through
        /// Colors.GetChangedAlpha with 0.5f.
        /// </summary>
        private void DisableButton(UIButton button) {
            button.Interactable = false;
            foreach (var image in button.GetComponentsInChildren<Image>()) {
                image.color = Colors.GetChangedAlpha(image.color, 0.5f);
            }
        }

        private void RemoveAds() {
            // AdsRemoved runs as the shop's callback for this product.
            MasterSingleton<Shop_Master>.Instance.CallEventBuyProductByID(removeAdsProductId, AdsRemoved);
        }

        private void AdsRemoved() {
            // Broadcasts the removal; KeepAdsRemoved in this class is subscribed to EventRemoveAds
            // and persists the flag.
            MasterSingleton<GameManager_Master>.Instance.CallEventRemoveAds();
           
            DialogSettings dialogSettings = new DialogSettings {
                rightButtonText = ScriptLocalization.Buttons.Close,
                titleText = ScriptLocalization.Dialogs.AdsRemovedTitle,
                dialogText = ScriptLocalization.Dialogs.AdsRemovedText
            };
           
            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
            DisableButton(settingsWindow.removeAdsButton);
        }

        private void KeepAdsRemoved() {
            // The flag is set and saved at once, so UpdateButtonsState disables the button on the
            // next Start.
            GameState.saveData.adsRemoved = true;
            Singleton<SocialManager_Master>.Instance.CallEventSaveData();
        }

        private void RestorePurchases() {
            MasterSingleton<Shop_Master>.Instance.CallEventRestorePurchases("", PurchasesRestoredCallback);
        }

        private void PurchasesRestoredCallback() {
            // A restore is handled like a fresh ad-removal purchase: event, dialog, disabled
            // button.
            PurchasesRestored();
            Log.Info(true, "Purchases Restored");
        }

        private void PurchasesRestored() {
            MasterSingleton<GameManager_Master>.Instance.CallEventRemoveAds();

            DialogSettings dialogSettings = new DialogSettings {
                rightButtonText = ScriptLocalization.Buttons.Close,
                titleText = ScriptLocalization.Dialogs.PurchasesRestoredTitle,
                dialogText = ScriptLocalization.Dialogs.PurchasesRestoredText
            };
            
            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
            DisableButton(settingsWindow.removeAdsButton);
        }
    }
}
