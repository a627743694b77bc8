// The host's part: the cross-promo plugin's prefab (RCP.RogueCrossPromo) as the Logo scene holds it: the plugin keeps
// itself across scenes; its drawer, single-game, more-games and full-screen screens sit on its own canvas, each game a
// clickable name label (its icon beside it), as the plugin's inspector wires them.
using RCP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static class CrossPromo
    {
        /// <summary>The plugin's gameId: the promo list is cached as "meltevan.json" in persistentDataPath.</summary>
        public const string GameId = "MelteVan";

        public static RogueCrossPromo Create()
        {
            var canvas = Obj("RogueCrossPromo", null, typeof(RectTransform), typeof(Canvas));
            var promo = canvas.AddComponent<RogueCrossPromo>();
            promo.gameId = GameId;
            promo.mainScreen = Screen<RogueCrossPromo_Main>("Drawer", canvas.transform, "DrawerGame", 3);
            promo.singleScreen = Screen<RogueCrossPromo_Single>("SingleGame", canvas.transform, "SingleGame", 1);
            promo.moreGamesScreen = Screen<RogueCrossPromo_MoreGames>("MoreGames", canvas.transform, "MoreGamesGame", 6);

            var more = Obj("MoreGamesButton", promo.mainScreen.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            more.GetComponent<Button>().onClick.AddListener(promo.mainScreen.OnClickMoreGames);
            var close = Obj("MoreGamesClose", promo.moreGamesScreen.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            close.GetComponent<Button>().onClick.AddListener(promo.moreGamesScreen.OnClickClose);

            var full = Obj("FullscreenPromo", canvas.transform, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<RogueCrossPromo_FullScreenPromo>();
            full.canvasGroup = full.GetComponent<CanvasGroup>();
            full.gameImage = Add<Image>("GameImage", full.transform);
            full.gameIcon = Add<Image>("GameIcon", full.transform);
            full.nameLabel = Add<TextMeshProUGUI>("GameName", full.transform);
            Add<Button>("PromoDownload", full.transform).onClick.AddListener(full.OnClickDownload);
            Add<Button>("PromoClose", full.transform).onClick.AddListener(full.OnClickClose);
            promo.fullscreenPromo = full;
            return promo;
        }

        /// <summary>A screen with its canvas group and count games: "NAME i" labels that open the game when clicked, and icons.</summary>
        static T Screen<T>(string name, Transform parent, string gameName, int count) where T : RogueCrossPromo_Screen
        {
            var screen = Obj(name, parent, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<T>();
            screen.canvasGroup = screen.GetComponent<CanvasGroup>();
            screen.nameLabels = new TextMeshProUGUI[count];
            screen.gameIcons = new Image[count];
            for (int i = 0; i < count; i++)
            {
                int index = i;
                var label = Obj(count == 1 ? gameName : gameName + " " + (i + 1), screen.transform,
                    typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Button));
                label.GetComponent<Button>().onClick.AddListener(() => screen.OnClickGame(index));
                screen.nameLabels[i] = label.GetComponent<TextMeshProUGUI>();
                screen.gameIcons[i] = Add<Image>("Icon", label.transform);
            }
            return screen;
        }
    }
}
