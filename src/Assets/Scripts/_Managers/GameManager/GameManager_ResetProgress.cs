/*
 * Wipes game progress after a confirmation dialog raised through the master. Confirming deletes
 * all PlayerPrefs, asks the social manager to reset save data, rebuilds an empty inventory, saves
 * the current audio states, and shows the welcome reward after a short delay.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace MelteVan {
    public class GameManager_ResetProgress : MonoBehaviour {
        private const string resetTitle = "Reset";
        private const string resetBody = "Reset all the progress of the game?";

        private void OnEnable() {
            MasterSingleton<GameManager_Master>.Instance.EventResetProgress += ResetProgress;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }

            MasterSingleton<GameManager_Master>.Instance.EventResetProgress -= ResetProgress;
        }

        private void ResetProgress() {
            // The left button confirms and calls DialogConfirmed; the right button only carries a
            // label, so declining runs nothing here.
            DialogSettings settings = new DialogSettings() {
                titleText = resetTitle,
                dialogText = resetBody,
                leftButtonCallBack = DialogConfirmed,
                leftButtonColor = Colors.orange,
                leftButtonText = ScriptLocalization.Buttons.Yes,
                button2Color = Colors.green,
                rightButtonText = ScriptLocalization.Buttons.No
            };

            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(settings);
        }

        private void DialogConfirmed() {
            // Removes every PlayerPrefs key, not only progress entries.
            PlayerPrefs.DeleteAll();

            Singleton<SocialManager_Master>.Instance.CallEventResetSaveData();

            ResetInventory();
            MasterSingleton<GameManager_Master>.Instance.CallEventSaveCurrentAudioStates();
            // The welcome reward waits 0.1 s of scaled time after the reset calls before it is
            // raised.
            StartCoroutine(ShowWelcomeReward());
        }

        private IEnumerator ShowWelcomeReward() {
            yield return new WaitForSeconds(0.1f);
            MasterSingleton<GameManager_Master>.Instance.CallEventShowWelcomeReward();
        }

        private void ResetInventory() {
            // New arrays sized to the saved inventory slot count replace the old ones, and each
            // slot gets ID -1 and quantity 0.
            GameState.saveData.itemIDs = new int[GameState.saveData.inventorySlotsCount];
            GameState.saveData.quantity = new int[GameState.saveData.inventorySlotsCount];

            for (int i = 0; i < GameState.saveData.itemIDs.Length; i++) {
                GameState.saveData.itemIDs[i] = -1;
                GameState.saveData.quantity[i] = 0;
            }
        }
    }
}
