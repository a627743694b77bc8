/*
 * Connects the player to Google Play Games and keeps the scene's account window in step with the
 * sign-in state. At startup, Start checks the persisted SocialConnected preference. If the player
 * turned social off, it requests a data load at once; otherwise it signs in, and the sign-in
 * callback requests the load after either outcome. Sign-in, sign-out and toggle requests also
 * arrive as events from SocialManager_Master. The account window reference is looked up again on
 * every scene load, and the buttons, name label and status text are refreshed from
 * Social.localUser.authenticated.
 */
namespace MelteVan
{
    using GooglePlayGames;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.SocialPlatforms;
    using UnityEngine.UI;
    using I2.Loc;

    public class SocialManager_Authenticate : MonoBehaviour
    {
        /// <summary>
        /// Refreshed from SceneReferences on every scene load. When it is null, UpdateAccountWindow
        /// returns without touching any UI.
        /// </summary>
        private AccountWindowRefs accountWindowRefs;

        private void OnEnable()
        {
            Singleton<SocialManager_Master>.Instance.EventSignIn += SignIn;
            Singleton<SocialManager_Master>.Instance.EventSignOut += SignOut;
            Singleton<SocialManager_Master>.Instance.EventToggleSocialConnection += ToggleSocialConnection;

            // The sceneLoaded subscription is removed in OnDisable before the master null check,
            // so it is detached even when the master instance is gone.
            SceneManager.sceneLoaded += HandleUpdateAccountWindow;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= HandleUpdateAccountWindow;

            // If the master instance is null, there are no event subscriptions left to remove from
            // it.
            if (Singleton<SocialManager_Master>.Instance == null)
                return;

            Singleton<SocialManager_Master>.Instance.EventSignIn -= SignIn;
            Singleton<SocialManager_Master>.Instance.EventSignOut -= SignOut;
            Singleton<SocialManager_Master>.Instance.EventToggleSocialConnection -= ToggleSocialConnection;
        }

        private void Start()
        {
            // Both branches end with a load request, but this one skips authentication entirely.
            if (IsSocialDisabledByUser())
            {
                Singleton<SocialManager_Master>.Instance.CallEventLoadData();
                return;
            }

            SignIn();
        }

        /// <summary>
        /// Toggles social connection between signIn and signOut
        /// </summary>
        private void ToggleSocialConnection()
        {
            // The choice depends only on the current authentication state. A signed-in user is
            // signed out; anyone else gets a sign-in attempt.
            if (Social.localUser.authenticated)
                SignOut();
            else
                SignIn();
        }

        /// <summary>
        /// Sign in into Google Play Games homescreen
        /// </summary>
        private void SignIn()
        {
            if (Singleton<SocialManager_Master>.Instance == null)
                return;

            // In the editor, SignIn returns before authenticating. The callback below therefore
            // never runs, and no load request is raised from this path.
            if (Application.isEditor)
                return;

            string platformName = "android";

            // Activate makes PlayGamesPlatform the active Social implementation, so the
            // Social.localUser call that follows goes through Google Play Games.
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate((bool success, string error) =>
            {
                if (success)
                {
                    PlayerPrefsHelper.Save(GamePrefs.SocialConnected, true);
                    Log.Message("You've successfully logged in Social platform");
                    UpdateAccountWindow();
                    
                    Analytics_Master.Instance.CallEventSendAnalyticsEvent("sign_up", "platform", platformName);
                } else {
                    Analytics_Master.Instance.CallEventSendAnalyticsEvent("sign_up_failed", "platform", platformName);
                    Log.Warning("Login in Social platform failed with error - " + error);
                }
                // This sits outside the success branch, so data loading is requested whether
                // authentication succeeded or failed.
                Singleton<SocialManager_Master>.Instance.CallEventLoadData();
            });
        }

        /// <summary>
        /// Sign out from gplay or game center
        /// </summary>
        private void SignOut()
        {
            PlayerPrefsHelper.Save(GamePrefs.SocialConnected, false);
            PlayGamesPlatform.Instance.SignOut();

            UpdateAccountWindow();

            PlayerPrefsHelper.Save(GamePrefs.SocialConnected, false);
        }

        /// <summary>
        /// Checking if player didn't connect any social account
        /// </summary>
        /// <returns></returns>
        bool IsSocialDisabledByUser()
        {
            // The default is true. A player with no stored preference therefore gets false here,
            // and Start attempts sign-in; only an explicit earlier sign-out stored false.
            return !PlayerPrefsHelper.GetBool(GamePrefs.SocialConnected, true);
        }

        void HandleUpdateAccountWindow(Scene scene, LoadSceneMode mode)
        {
            // The window belongs to the scene, so the reference has to be fetched again each time
            // a new scene loads.
            accountWindowRefs = SceneReferences.GetReference<AccountWindowRefs>();
            UpdateAccountWindow();
        }

        private void UpdateAccountWindow()
        {
            if (accountWindowRefs == null)
                return;

            var isAuthenticated = Social.localUser.authenticated;
            accountWindowRefs.achievementsButton.SetActive(isAuthenticated);
            accountWindowRefs.leaderboardButton.SetActive(isAuthenticated);

            accountWindowRefs.playerNameText.gameObject.SetActive(isAuthenticated);

            // The username is provided by the platform, no point in translating it
            if (isAuthenticated)
                accountWindowRefs.playerNameText.text = Social.localUser.userName;

            // The localized status text switches between the connected and disconnected terms to
            // match the authentication check above.
            accountWindowRefs.accountButtonText.text = isAuthenticated
                ? I2.Loc.ScriptLocalization.Buttons.Acc_connected
                : I2.Loc.ScriptLocalization.Buttons.Acc_disconnected;
        }
    }
}
