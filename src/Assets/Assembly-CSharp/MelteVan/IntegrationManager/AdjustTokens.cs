/*
 * Holds the event tokens that other code passes to the Adjust SDK, as public static strings that
 * can be reassigned at runtime.
 */
namespace MelteVan
{
    public static class AdjustTokens
    {
        //Events
        public static string AppInstall = "ADJUST_APP_INSTALL_TOKEN";
        public static string AppLaunch = "ADJUST_APP_LAUNCH_TOKEN";
        public static string TutorialComletion = "ADJUST_TUTORIAL_COMPLETION_TOKEN";
        public static string IAPurchase = "ADJUST_IAP_TOKEN";
    }
}
