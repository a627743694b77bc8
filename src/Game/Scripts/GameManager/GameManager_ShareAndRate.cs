/*
 * Handles two master events: sharing text through an Android chooser and asking the player to rate
 * the app. The share runs as a coroutine that waits for end of frame, stops in the editor, and
 * otherwise builds an ACTION_SEND intent through Unity's Java bridge. Rating is offered only when
 * the app is not yet rated, at least askAppRatePeriod days have passed since the last ask, and the
 * player shows some engagement. Day numbers come from GetDaysFromStartingPoint and are stored in
 * saveData.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelteVan {
    public class GameManager_ShareAndRate : MonoBehaviour {
        private const string appID = "com.example.meltevan";
        /// <summary>
        /// Minimum gap, in whole days, between two rate prompts.
        /// </summary>
        private const int askAppRatePeriod = 1;
        
        private void OnEnable() {
            MasterSingleton<GameManager_Master>.Instance.EventRateUs += RateUs;
            MasterSingleton<GameManager_Master>.Instance.EventShareText += OnTextSharingClick;
        }

        private void OnDisable() {
            if (MasterSingleton<GameManager_Master>.Instance == null) {
                return;
            }
            MasterSingleton<GameManager_Master>.Instance.EventRateUs -= RateUs;
            MasterSingleton<GameManager_Master>.Instance.EventShareText -= OnTextSharingClick;
        }

        /// <summary>
        /// Only subject and body are passed on; the share itself is deferred to the coroutine.
        /// </summary>
        public void OnTextSharingClick(string subject, string body, bool captureScreenshoot) {
            StartCoroutine(ShareAndroidText(subject, body));
        }


        private IEnumerator ShareAndroidText(string subject, string body) {
            // capture screenshot after rendering complete
            yield return new WaitForEndOfFrame();

            // The editor has no Android activity, so the coroutine ends before any Java call.
            if (Application.isEditor) {
                yield break;
            }

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            // Each setter returns the intent, so the generic Call is used with AndroidJavaObject
            // as the return type, and the returned object is discarded.
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // Wrapping the intent in a chooser lets the user pick the target app each time.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
            currentActivity.Call("startActivity", chooser);
        }

        private void RateUs() {
            if (!GameState.saveData.appRated && IsGoodTimeToRate()) {
                ShowRateUsWindow();
            }
        }

        private void ShowRateUsWindow() {
            // The ask day is recorded when the dialog is shown, whatever the answer, so a "No"
            // still waits out askAppRatePeriod.
            GameState.saveData.lastAppRateAsk = GetDaysFromStartingPoint();

            DialogSettings dialogSettings = new DialogSettings {
                titleText = ScriptLocalization.Dialogs.RateUsTitle,
                dialogText = ScriptLocalization.Dialogs.RateUsText,
                rightButtonCallBack = RateAppInStore,
                leftButtonColor = Colors.orange,
                leftButtonText = ScriptLocalization.Buttons.No,
                button2Color = Colors.green,
                rightButtonText = ScriptLocalization.Buttons.Yes
            };

            MasterSingleton<GameManager_Master>.Instance.CallEventShowConfirmationDialog(dialogSettings);
        }

        private void RateAppInStore() {
            // appRated is set before the store opens, so RateUs does not prompt again after this.
            GameState.saveData.appRated = true;
            Application.OpenURL("market://details?id=" + appID);
        }

        private bool IsGoodTimeToRate() {
            int curDayIndex = GetDaysFromStartingPoint();
            Debug.Log(string.Format("curDayIndex = {0}, GameState.saveData.lastAppRateAsk + askAppRatePeriod = {1}",
                curDayIndex, GameState.saveData.lastAppRateAsk + askAppRatePeriod));
            // Example: with the last ask on day 2500 and a period of 1, day 2500 returns false and
            // day 2501 goes on to the engagement checks.
            if (curDayIndex < GameState.saveData.lastAppRateAsk + askAppRatePeriod) {
                return false;
            }

            // Only the first highMiles entry is read; an empty list counts as 0.
            float highestMiles = GameState.saveData.highMiles.Count > 0 ? GameState.saveData.highMiles[0] : 0;
            int completedDailyQuests = GameState.saveData.dailyQuests.Count(q => q.isCompleted);
            // Any one condition is enough: more than two rewarded days, over 1000 miles, more than
            // two alchemy recipes, or at least one completed daily quest.
            return GameState.saveData.rewardedDays > 2
                   || highestMiles > 1000f
                   || GameState.saveData.openedAlchemyRecipes.Count > 2
                   || completedDailyQuests > 0;
        }

        /// <summary>
        /// Whole days since a fixed local reference date, truncated by the int cast; it uses local
        /// time, so a clock change can shift the value.
        /// </summary>
        private int GetDaysFromStartingPoint() {
            System.DateTime startingPoint = new System.DateTime(2017, 01, 01);
            System.DateTime now = System.DateTime.Now;
            System.TimeSpan elapsed = now - startingPoint;
            return (int) elapsed.TotalDays;
        }
    }
}
