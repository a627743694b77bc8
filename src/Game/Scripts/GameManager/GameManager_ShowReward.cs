/*
 * Shows the win-reward window for a Reward passed through EventShowReward and runs the caller's
 * callback when the player presses continue. ShowReward stores the callback, fills the icon layers
 * and amount text, sets the title and body text, rewires the continue button and the sound
 * listener, then asks UIManager to show the element. Each call replaces the stored callback, so
 * only the latest caller is notified.
 */
using DoozyUI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace MelteVan {
    public class GameManager_ShowReward : MonoBehaviour {
        /// <summary>
        /// Played when the window's in-animation finishes.
        /// </summary>
        [SerializeField] protected AudioClip rewardSound;

        private UIElement winRewardElement;
        private WinRewardWindowRefs winRewardWindow;
        private int chestCurrentItemIndex;
        private Reward rewardForShow;
        /// <summary>
        /// Callback for the most recently shown reward; it is invoked after the window is asked to
        /// hide, and a null callback is skipped.
        /// </summary>
        private UnityAction afterShowRewardAction;

        private void OnEnable() {
            // References are fetched on every enable, before subscribing, so ShowReward never runs
            // with them unset.
            SetInitialReferences();
            MasterSingleton<GameManager_Master>.Instance.EventShowReward += ShowReward;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }
            MasterSingleton<GameManager_Master>.Instance.EventShowReward -= ShowReward;
        }

        private void SetInitialReferences() {
            winRewardWindow = SceneReferences.GetReference<WinRewardWindowRefs>();
            winRewardElement = winRewardWindow.GetComponent<UIElement>();
        }


        private void ShowReward(Reward reward, UnityAction callback) {
            rewardForShow = reward;
            afterShowRewardAction = callback;

            UpdateWinRewardWindow(reward);
            UpdateRewardText();
            
            // Clearing first keeps a single click handler even after many rewards have been shown.
            winRewardWindow.continueButton.onClick.RemoveAllListeners();
            winRewardWindow.continueButton.onClick.AddListener(OnContinueButtonClick);

            // Removing before adding leaves exactly one PlayRewardSound listener, so the sound
            // plays once per show.
            winRewardElement.OnInAnimationsFinish.RemoveListener(PlayRewardSound);
            winRewardElement.OnInAnimationsFinish.AddListener(PlayRewardSound);
            
            
            // The element is shown by its name and category through UIManager.
            UIManager.ShowUiElement(winRewardElement.elementName, winRewardElement.elementCategory);
        }

        private void PlayRewardSound() {
            Singleton<SoundManager>.Instance.PlaySingle(rewardSound);
        }

        private void UpdateRewardText() {
            // The same daily-reward text is used for every reward passed in.
            winRewardWindow.rewardText.text = ScriptLocalization.Unsorted.DailyRewardText;
            winRewardWindow.rewardTitleText.text = ScriptLocalization.Unsorted.DailyRewardTitle;
        }
        

        private void UpdateWinRewardWindow(Reward reward) {
            switch (reward.rewardType) {
                // Currency rewards put only the reward's own sprite on the top layer and turn the
                // other two layers off.
                case RewardTypes.Gold:
                case RewardTypes.Crystals:
                case RewardTypes.Courage:
                    winRewardWindow.inventoryItem.topImage.sprite = reward.sprite;
                    winRewardWindow.inventoryItem.topImage.gameObject.SetActive(true);
                    winRewardWindow.inventoryItem.middleImage.gameObject.SetActive(false);
                    winRewardWindow.inventoryItem.backImage.gameObject.SetActive(false);
                    break;
                case RewardTypes.Items:
                    // Item rewards load the item by randomItemID and then take all three layers
                    // from that item.
                    winRewardWindow.inventoryItem.itemData.SetItem(reward.randomItemID);
                    UpdateItemAppearance();

                    break;
                // Other reward types leave the layers as the previous reward set them; only the
                // count text changes.
                default:
                    break;
            }

            // Example: an amount of 25 shows "x 25".
            winRewardWindow.rewardCountText.text = string.Format("x {0}", reward.amount);
        }
        
        private void UpdateItemAppearance() {
            // Each layer is shown only when the item has a sprite for it; the middle layer is also
            // tinted with PotionColor.
            if (winRewardWindow.inventoryItem.itemData.itemStack.item.TopSprite != null) {
                winRewardWindow.inventoryItem.topImage.sprite = winRewardWindow.inventoryItem.itemData.itemStack.item.TopSprite;
                winRewardWindow.inventoryItem.topImage.gameObject.SetActive(true);
            }
            else {
                winRewardWindow.inventoryItem.topImage.gameObject.SetActive(false);
            }

            if (winRewardWindow.inventoryItem.itemData.itemStack.item.MiddleSprite != null) {
                winRewardWindow.inventoryItem.middleImage.sprite = winRewardWindow.inventoryItem.itemData.itemStack.item.MiddleSprite;
                winRewardWindow.inventoryItem.middleImage.color = winRewardWindow.inventoryItem.itemData.itemStack.item.PotionColor;
                winRewardWindow.inventoryItem.middleImage.gameObject.SetActive(true);
            }
            else {
                winRewardWindow.inventoryItem.middleImage.gameObject.SetActive(false);
            }

            if (winRewardWindow.inventoryItem.itemData.itemStack.item.BackSprite != null) {
                winRewardWindow.inventoryItem.backImage.sprite = winRewardWindow.inventoryItem.itemData.itemStack.item.BackSprite;
                winRewardWindow.inventoryItem.backImage.gameObject.SetActive(true);
            }
            else {
                winRewardWindow.inventoryItem.backImage.gameObject.SetActive(false);
            }
        }

        private void OnContinueButtonClick() {
            HideRewardWindowWithCallBack();
        }


        private void HideRewardWindowWithCallBack() {
            UIManager.HideUiElement(winRewardElement.elementName, winRewardElement.elementCategory);

            // The callback runs right after the hide is requested, without waiting for the hide
            // animation.
            afterShowRewardAction?.Invoke();
        }
        
    }
}
