// The host's part of the tavern for the credits and the cross-promo bar: the credits window opened from the settings
// (CreditsAnimation scrolls its text; the line of links under it opens them, OpenHyperlinks), and the inspector values
// of GameManager_RogueBar (the tavern shows the promo drawer when it loads).
using DoozyUI;
using MelteVan;
using TMPro;
using UnityEngine;
using static Example.Builder;
using static Example.Common;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The link in the credits' line of links, and where that line lies on the screen.</summary>
        public const string CreditsLink = "https://creativecommons.org/licenses/by/4.0/";
        public static readonly Rect CreditsLinkRect = new Rect(760f, 40f, 400f, 60f);

        static void TavernCreditsAndPromo(SceneKit kit, SettingsWindowRefs settings, GameObject gameManager)
        {
            var rogueBar = gameManager.GetComponent<GameManager_RogueBar>();
            Inspector.Set(rogueBar, "showRogueBarOnStart", true);
            Inspector.Set(rogueBar, "primaryColor", new Color(0.45f, 0.3f, 0.2f));
            Inspector.Set(rogueBar, "secondaryColor", new Color(0.6f, 0.45f, 0.3f));
            Inspector.Set(rogueBar, "logoColor", Color.white);
            Inspector.Set(rogueBar, "textColor", Color.white);

            // DoozyUI's "disable when hidden": the window is off until shown and turned off again once hidden.
            var window = Window("CreditsWindow", kit.Canvas);
            // With the SetActive(false) at the end, the window is inactive whenever it isn't
            // shown.
            window.OnOutAnimationsFinish.AddListener(() => window.gameObject.SetActive(false));
            Opens(Button("Credits", settings.transform, "Credits"), window);

            var scroll = Rect("Credits", window.transform);
            scroll.sizeDelta = new Vector2(1200f, 1400f);
            var credits = scroll.gameObject.AddComponent<CreditsAnimation>();
            var text = Text("CreditsText", scroll);
            var finish = Button("CloseCredits", window.transform, "Close");
            // Listeners run in the order added: CreditsAnimation hears the click before the window
            // closes.
            finish.OnClick.AddListener(credits.OnMenuButtonClick);
            finish.OnClick.AddListener(() => Close(window));
            Inspector.Set(credits, "finishButton", finish);
            Inspector.Set(credits, "creditsText", text);
            Inspector.Set(credits, "versionText", Text("VersionText", scroll, "Version {0} © {1}"));
            Inspector.Set(credits, "authors", new[]
            {
                Author("Команда MelteVan", "The MelteVan team"), Author("Художник", "Lead artist"), Author("Художник фонов", "Background artist"),
                Author("Аниматор", "Animator"), Author("Звукорежиссёр", "Sound designer"), Author("Геймдизайнер", "Game designer"),
                Author("Нашим семьям", "Our families"), Author("Тестерам", "Our testers"), Author("Игрокам", "Our players"),
            });
            Inspector.Set(credits, "musicTracks", new[] { "Tavern Tales", "Dragon Run" });
            Inspector.Set(credits, "licenseText", "Licensed under Creative Commons: By Attribution 4.0");

            // The line of links: a world-space text, its link where the host draws it (OpenHyperlinks reads the tap there).
            var links = Add<TextMeshPro>("CreditsLinks", window.transform);
            links.text = "Music licence: <link=\"" + CreditsLink + "\">CC BY 4.0</link>";
            // ScreenToWorldPoint takes z as the distance from the camera. The text sits 10 units
            // in front of it, at the rect's centre: (760 + 400/2, 40 + 60/2) = (960, 70).
            links.transform.position = kit.MainCamera.ScreenToWorldPoint((Vector3)CreditsLinkRect.center + 10f * Vector3.forward);
            // The tap rect is CreditsLinkRect, the same rect the text was placed by, so the tap
            // test and the drawn text line up.
            links.SetLinkScreenRect(CreditsLink, CreditsLinkRect);
            links.gameObject.AddComponent<OpenHyperlinks>();

            // Turned off only after every child is built. Opens shows it again.
            window.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one credits entry from its two names, Russian first, then English.
        /// </summary>
        static CreditsAnimation.Author Author(string nameRus, string nameEng) =>
            new CreditsAnimation.Author { nameRus = nameRus, nameEng = nameEng };
    }
}
