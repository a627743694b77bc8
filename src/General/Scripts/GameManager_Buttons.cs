/*
 * Routes UI button clicks, identified by a string name, to the matching manager events. Every
 * click is broadcast first through GameManager_Master. A switch then maps known names to audio,
 * social, level, shop, inventory, alchemy, quest and purchase events, and names it does not know
 * do nothing more. Returning to the menu has two routes: one leaves a running level and stops all
 * sound effects, and the other picks its target scene from tutorial progress.
 */
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

namespace MelteVan
{
    public class GameManager_Buttons : MonoBehaviour
    {

        /// <summary>
        /// Called with the button's name. The name must match a case label exactly, spelling
        /// included, for anything beyond the broadcast to happen.
        /// </summary>
        public void OnButtonClick(string buttonName)
        {
            // Runs before the switch, so listeners hear about every click, including names with no
            // case.
            MasterSingleton<GameManager_Master>.Instance.CallEventUIButtonClicked(buttonName);
            switch (buttonName)
            {
                // Both mute buttons raise the same event. The audio handler re-reads both
                // switches, so one event covers either button.
                case "MuteSound":
                    MasterSingleton<GameManager_Master>.Instance.CallEventUpdateAudioState();
                    break;
                case "MuteMusic":
                    MasterSingleton<GameManager_Master>.Instance.CallEventUpdateAudioState();
                    break;
                case "GooglePlayGames":
                    Singleton<SocialManager_Master>.Instance.CallEventToggleSocialConnection();
                    break;
                case "ShowLeaderboard":
                    Singleton<SocialManager_Master>.Instance.CallEventShowLeaderboard();
                    break;
                case "ShowAchievements":
                    Singleton<SocialManager_Master>.Instance.CallEventShowAchievements();
                    break;
                // Both of these cases load the menu scene. They differ only in stopping sound
                // effects and in the second argument passed.
                case "GoToLevelSelect":
                    GoToTavern(false);
                    break;
                case "GoToLevelSelectFromGame":
                    GoToTavern(true);
                    break;
                case "RestartLevel":
                    // Sound effects are stopped before the restart event, so none carry over into
                    // the restarted level.
                    SoundManager.Instance.StopPlayAllSfx();
                    MasterSingleton<LevelManager_Master>.Instance.CallEventRestartLevel();
                    break;
                case "GoToPlayMenu":
                    MasterSingleton<GameManager_Master>.Instance.CallEventTogglePause();
                    break;
                case "NextLevel":
                    MasterSingleton<LevelManager_Master>.Instance.CallEventPlayNextLevel();
                    break;
                case "GoToQuestsMenu":
                    MasterSingleton<GameManager_Master>.Instance.CallEventShowDailyQuests();
                    break;
                case "ResetProgress":
                    MasterSingleton<GameManager_Master>.Instance.CallEventResetProgress();
                    break;
                case "Back":
                    UIManager.EnableBackButton();
                    break;
                // Two button names open the inventory window.
                case "GoToInventoryMenu":
                case "ButtonInventory":
                    ShowInventoryWindow();
                    break;
                case "GoToShopMenu":
                    ShowShopWindow();
                    break;
                case "BuyCourage":
                    MasterSingleton<GameManager_Master>.Instance.CallEventBuyCouragePotion();
                    break;
                case "BuyCrystals":
                    // Passing null means no callback runs after the crystal shop closes. The
                    // potion-slot dialog passes a callback instead.
                    MasterSingleton<Shop_Master>.Instance.CallEventShowCrystalsShop(null);
                    break;
                case "BuyGold":
                    MasterSingleton<Shop_Master>.Instance.CallEventShowGoldShop(null);
                    break;
                case "GoToAlchemyMenu":
                    MasterSingleton<Alchemy_Master>.Instance.CallEventShowAlchemyWindow();
                    break;
                case "RemoveAds":
                    MasterSingleton<GameManager_Master>.Instance.CallEventRemoveAdsClicked();
                    break;
                // The label keeps its spelling as written, so a button configured with a corrected
                // spelling would match no case.
                case "RestorePurchaces":
                    MasterSingleton<GameManager_Master>.Instance.CallEventRestorePurchases();
                    break;
            }
        }

        void ShowInventoryWindow()
        {
            MasterSingleton<Inventory_Master>.Instance.CallEventInventoryWindowShown();
        }

        void ShowShopWindow()
        {
            MasterSingleton<Shop_Master>.Instance.CallEventShowMainShop();
        }

        void GoToTavern(bool navigateFromLevel)
        {
            if (navigateFromLevel)
            {
                // Leaving a running level stops all playing sound effects before the scene load is
                // requested.
                SoundManager.Instance.StopPlayAllSfx();
                MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash((int)SceneIndex.Menu, -1f);
                return;
            }
            // When the tutorial is not finished, scene index 4 is loaded instead of the menu.
            MasterSingleton<GameManager_Master>.Instance.CallEventLoadSceneWithoutSplash(GameState.saveData.tutorialFinished ? (int)SceneIndex.Menu : 4, 1f);
        }
    }
}
