// Stand-in for I2 Localization (I2.Loc): a term resolves through a small English table (plus an optional
// StreamingAssets/I2Languages.json of {"Category/Term": "text"}), else to itself (the part after the slash,
// underscores as spaces); ScriptLocalization holds the terms the game reads; Localize sets its TMP text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>
        /// Setting the code changes no text here, because every lookup reads the same table. In I2
        /// Localization, setting it switches the language and relocalizes the scene.
        /// </summary>
        public static string CurrentLanguageCode { get; set; } = "en";

        // Terms whose text the game formats with arguments.
        static readonly Dictionary<string, string> table = new Dictionary<string, string>
        {
            ["Buttons/CraftForCrystals"] = "Craft for {0}",
            ["Dialogs/ShareText"] = "I ran {0} miles! {1}",
            ["Rewards/DaysLeft"] = "{0} days left",
            ["Shop/BuyPotionSlotDescr"] = "Buy a potion slot for {0} crystals?",
            ["Quests/Gold"] = "Collect {0} gold",
            ["Quests/Miles"] = "Run {0} miles",
            ["Quests/Obelisk"] = "Activate {0} obelisks",
            ["Quests/PickupItems"] = "Pick up {0} items",
            ["Quests/CraftPotions"] = "Craft {0} potions",
            ["Quests/Chest"] = "Open {0} chests",
        };
        static bool fileLoaded;

        /// <summary>Adds or replaces translations (for the host and tests).</summary>
        public static void AddTranslations(IDictionary<string, string> terms)
        {
            foreach (var kv in terms) table[kv.Key] = kv.Value;
        }

        public static string GetTranslation(string term)
        {
            if (string.IsNullOrEmpty(term)) return "";
            LoadFile();
            if (table.TryGetValue(term, out var text)) return text;
            int slash = term.LastIndexOf('/');
            return (slash >= 0 ? term.Substring(slash + 1) : term).Replace('_', ' ');
        }

        static void LoadFile()
        {
            if (fileLoaded) return;
            fileLoaded = true;
            try
            {
                string path = Path.Combine(Application.streamingAssetsPath ?? "", "I2Languages.json");
                if (File.Exists(path))
                    AddTranslations(JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)));
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A term that converts to its translation.</summary>
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => LocalizationManager.GetTranslation(s.mTerm);
        public static implicit operator LocalizedString(string term) => new LocalizedString { mTerm = term };
        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }

    /// <summary>Shows the translation of its term in the TMP text on its object.</summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        void Start() => OnLocalize();

        public void SetTerm(string primary)
        {
            mTerm = primary ?? "";
            OnLocalize();
        }

        /// <summary>
        /// Text is refreshed only by Start and SetTerm, since no language switch exists here to
        /// trigger it again.
        /// </summary>
        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            // Only a TMP_Text on the same object is set. I2 Localization's Localize also drives
            // other targets, such as legacy UI Text.
            var text = GetComponent<TMP_Text>();
            if (text != null) text.text = LocalizationManager.GetTranslation(mTerm);
        }
    }

    public static class ScriptLocalization
    {
        static string T(string term) => LocalizationManager.GetTranslation(term);

        public static class Buttons
        {
            public static string Acc_connected => T("Buttons/Acc_connected");
            public static string Acc_disconnected => T("Buttons/Acc_disconnected");
            public static string ButtonOfferwall => T("Buttons/ButtonOfferwall");
            public static string ButtonViewAds => T("Buttons/ButtonViewAds");
            public static string Buy => T("Buttons/Buy");
            public static string BuyCrystals => T("Buttons/BuyCrystals");
            public static string BuyGold => T("Buttons/BuyGold");
            public static string Close => T("Buttons/Close");
            public static string Craft => T("Buttons/Craft");
            public static string CraftForCrystals => T("Buttons/CraftForCrystals");
            public static string No => T("Buttons/No");
            public static string Quit => T("Buttons/Quit");
            public static string Resurrect => T("Buttons/Resurrect");
            public static string Sell => T("Buttons/Sell");
            public static string Understand => T("Buttons/Understand");
            public static string Yes => T("Buttons/Yes");
        }

        public static class Credits
        {
            public static string Animation => T("Credits/Animation");
            public static string GameDesign => T("Credits/GameDesign");
            public static string Graphics => T("Credits/Graphics");
            public static string Main => T("Credits/Main");
            public static string Music => T("Credits/Music");
            public static string Sound => T("Credits/Sound");
            public static string SpecialThanks => T("Credits/SpecialThanks");
        }

        public static class Dialogs
        {
            public static string AdsRemovedText => T("Dialogs/AdsRemovedText");
            public static string AdsRemovedTitle => T("Dialogs/AdsRemovedTitle");
            public static string Confirm_quit => T("Dialogs/Confirm_quit");
            public static string PurchasesRestoredText => T("Dialogs/PurchasesRestoredText");
            public static string PurchasesRestoredTitle => T("Dialogs/PurchasesRestoredTitle");
            public static string RateUsText => T("Dialogs/RateUsText");
            public static string RateUsTitle => T("Dialogs/RateUsTitle");
            public static string ShareText => T("Dialogs/ShareText");
            public static string ShareTitle => T("Dialogs/ShareTitle");
        }

        public static class ItemFeatures
        {
            public static string FeatureAttackSpeed => T("ItemFeatures/FeatureAttackSpeed");
            public static string FeatureCrit => T("ItemFeatures/FeatureCrit");
            public static string FeatureDamageReduction => T("ItemFeatures/FeatureDamageReduction");
            public static string FeatureIgnoreStun => T("ItemFeatures/FeatureIgnoreStun");
            public static string FeatureJumpHeight => T("ItemFeatures/FeatureJumpHeight");
            public static string FeaturePotionDuration => T("ItemFeatures/FeaturePotionDuration");
            public static string FeaturePotionStrength => T("ItemFeatures/FeaturePotionStrength");
            public static string FeatureRunSpeed => T("ItemFeatures/FeatureRunSpeed");
            public static string FeatureStunDuration => T("ItemFeatures/FeatureStunDuration");
        }

        public static class ItemsDescription
        {
            public static string ingredient => T("ItemsDescription/ingredient");
        }

        public static class Notifications
        {
            public static string CourageText => T("Notifications/CourageText");
            public static string CourageTitle => T("Notifications/CourageTitle");
        }

        public static class Quests
        {
            public static string Completed => T("Quests/Completed");
        }

        public static class Rewards
        {
            public static string DaysLeft => T("Rewards/DaysLeft");
            public static string DaysLeftMax => T("Rewards/DaysLeftMax");
        }

        public static class Shop
        {
            public static string BuyPotionSlotDescr => T("Shop/BuyPotionSlotDescr");
            public static string BuyPotionSlotTitle => T("Shop/BuyPotionSlotTitle");
            public static string Crystals => T("Shop/Crystals");
            public static string NeedGold => T("Shop/NeedGold");
        }

        public static class Unsorted
        {
            public static string Best => T("Unsorted/Best");
            public static string CloudSaveError => T("Unsorted/CloudSaveError");
            public static string CourageInfoDescription => T("Unsorted/CourageInfoDescription");
            public static string CourageInfoTitle => T("Unsorted/CourageInfoTitle");
            public static string DailyRewardText => T("Unsorted/DailyRewardText");
            public static string DailyRewardTitle => T("Unsorted/DailyRewardTitle");
            public static string Go => T("Unsorted/Go");
            public static string Highscore => T("Unsorted/Highscore");
            public static string ItemBonusAttack => T("Unsorted/ItemBonusAttack");
            public static string ItemBonusHealth => T("Unsorted/ItemBonusHealth");
            public static string ItemLevel => T("Unsorted/ItemLevel");
            public static string Level_Complete => T("Unsorted/Level_Complete");
            public static string NotEnoughCourageDesc => T("Unsorted/NotEnoughCourageDesc");
            public static string NotEnoughCourageTitle => T("Unsorted/NotEnoughCourageTitle");
            public static string RunIsOver => T("Unsorted/RunIsOver");
            public static string ScrollNotSelected => T("Unsorted/ScrollNotSelected");
        }
    }
}
