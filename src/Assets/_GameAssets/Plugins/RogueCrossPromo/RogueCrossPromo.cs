/*
 * Runs a persistent cross-promotion singleton: it loads a per-game JSON list of promoted games and
 * a global promo JSON, and caches them with their image and video assets under the persistent data
 * folder. It then drives the drawer, single-game, more-games and fullscreen screens. Awake hides
 * the screens and loads any cached game list from disk. It then starts download coroutines whose
 * results overwrite the cache and rebuild the data. Each asset has an availability flag that stays
 * false until its file exists on disk, and the show methods only pick games whose flags are set.
 * Update ticks each screen while it is active or still transitioning, and the colour palette
 * reaches UI elements through colorsChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

namespace RCP {
    /// <summary>
    /// Screen components reach this object through the static Instance set in Awake, and the object
    /// is kept alive across scene loads.
    /// </summary>
    public class RogueCrossPromo : MonoBehaviour {

        #region publics

        /// <summary>
        /// Awake lowercases this and strips spaces before it is used as the server folder and the
        /// cache file name, so "Amazing Rogue Game" becomes "amazingroguegame".
        /// </summary>
        [Header("Version 1.5"), Tooltip("Set the game id here to download the correct RCP files. Example, AmazingRogueGame.")]
        public string gameId;

        [Tooltip("Toggle debug logs.")]
        public bool showLog;

        /// <summary>
        /// When true, Awake skips all loading, and the show methods either return false or do
        /// nothing.
        /// </summary>
        [Tooltip("Flip this to true to disable all calls etc.")]
        [SerializeField]
        private bool pluginDisabled;

        /// <summary>
        /// Replaces gameId with "test" and fetches testglobal.json instead of global.json.
        /// </summary>
        [Tooltip("This ignores the games own setup file and uses a test one. Just for testing purposes before everything is ready for your game server side.")]
        public bool testCrossPromo;

        /// <summary>
        /// SetupPromoGames replaces this array each time a game list is parsed, so the downloaded
        /// list supersedes the one loaded from disk.
        /// </summary>
        public PromoGame[] promoGames;
        /// <summary>
        /// Stays null until a global JSON has been parsed, which ShowGlobalPromoIfAvailable checks
        /// for.
        /// </summary>
        public GlobalGameData globalPromoGame;

        [System.Serializable]
        public class PromoGame {
            public bool clipAvailable;
            public bool iconImageAvailable;
            public bool bannerImageAvailable;
            public bool previewImageAvailable;
            public PromoGameData gameData;
        }

        [System.Serializable]
        public class PromoGameData {
            public string folderName;
            public string appName;

            public string videoClip;
            public string videoPreviewImage;
            public string iconImage;
            public string bannerImage;
            public string iOSUrl;
            public string androidUrl;
            public string iOSBundleId;
            public string androidBundleId;
        }

        [System.Serializable]
        public class GlobalGameData {
            public string folderName;
            public string appName;

            public string largeImage;
            public string iconImage;
            public string iOSUrl;
            public string androidUrl;
            public string iOSBundleId;
            public string androidBundleId;

            public bool largeImageAvailable;
            public bool iconImageAvailable;
            public bool shownToPlayer;
        }

        /// <summary>
        /// Wrapper needed because JsonUtility cannot parse a top-level array; the JSON must be an
        /// object holding a promoGameData array.
        /// </summary>
        public class PromoGameDataCollection {
            public PromoGameData[] promoGameData;
        }

        public RogueCrossPromo_Main mainScreen;
        public RogueCrossPromo_Single singleScreen;
        public RogueCrossPromo_MoreGames moreGamesScreen;
        public RogueCrossPromo_FullScreenPromo fullscreenPromo;


        /// <summary>
        /// Analytics hooks fired as screens are requested, shown, clicked or closed. In the calls
        /// made here the interstitial hooks receive androidBundleId, and a hook that has no
        /// subscriber is logged as an error instead of being invoked.
        /// </summary>
        public Action<string> crosspromo_interstitial_available;
        public Action<string> crosspromo_interstitial_shown;
        public Action<string> crosspromo_interstitial_clicked;
        public Action<string> crosspromo_interstitial_closed;

        public Action crosspromo_single_requested;
        public Action<string> crosspromo_single_shown;
        public Action<string> crosspromo_single_clicked;
        public Action crosspromo_single_closed;

        public Action crosspromo_drawer_requested;
        public Action<int> crosspromo_drawer_Shown;
        public Action<string> crosspromo_drawer_clicked;
        public Action crosspromo_drawer_moregamesclicked;
        public Action crosspromo_drawer_closed;


        public Action crosspromo_moregames_requested;
        public Action crosspromo_moregames_shown;
        public Action<string> crosspromo_moregames_clicked;
        public Action crosspromo_moregames_closed;

        #endregion


        #region statics

        public enum ColorType { primary, secondary, logo, text}
        /// <summary>
        /// Every Awake overwrites this, so the most recently awakened component becomes Instance.
        /// </summary>
        private static RogueCrossPromo instance;
        public static RogueCrossPromo Instance { get => instance; }
        /// <summary>
        /// Raised by SetColorConfiguration; RogueCrossPromo_GetColor subscribes to reapply its
        /// colour.
        /// </summary>
        public Action colorsChanged;

        #endregion

        #region privates

        /// <summary>
        /// Default palette, used until SetColorConfiguration replaces it.
        /// </summary>
        private Color primary = new Color(0.724f, 0.922f, 0.99f, 1);
        private Color secondary = new Color(0.819f, 0.957f, 1, 1);
        private Color logo = new Color(0.307f, 0.387f, 0.415f, 1);
        private Color text = Color.white;
        #endregion

        private static string serverUrl = "https://crosspromo.example/xpromo/";

        /// <summary>
        /// When disabling, any open drawer, single or fullscreen screen is hidden instantly before
        /// the flag is stored. This order matters because HideDrawer and HideSingleGame return
        /// early once the flag is true.
        /// </summary>
        public bool disablePlugin {
            get { return pluginDisabled; }
            set {
                if (value) {
                    if (mainScreen.IsActive()) { HideDrawer(0.0f); }
                    if (singleScreen.IsActive()) { HideSingleGame(0.0f); }
                    if (fullscreenPromo.IsActive()) { fullscreenPromo.HideFullscreenPromo(0.0f); }
                }
                pluginDisabled = value;
            }
        }

        /// <summary>
        /// The screens are deactivated before any data loads, so nothing appears until a show
        /// method is called.
        /// </summary>
        void Awake() {
            instance = this;

            DontDestroyOnLoad(gameObject);

            mainScreen.gameObject.SetActive(false);
            singleScreen.gameObject.SetActive(false);
            moreGamesScreen.gameObject.SetActive(false);
            fullscreenPromo.gameObject.SetActive(false);

            gameId = gameId.ToLower().Replace(" ", "");
            if (testCrossPromo) { gameId = "test"; }

            if (!disablePlugin) {
                // Cached JSON is parsed synchronously so promoGames is usable before the network
                // answers; assets already on disk get their flags set at once.
                string json_file_path = Path.Combine(Application.persistentDataPath, gameId + ".json");
                FileInfo json_file = new FileInfo(json_file_path);
                if (json_file.Exists) {
                    if (showLog) { Debug.Log("RCP: Json exists, loading from disk"); }
                    SetupPromoGames(File.ReadAllText(json_file_path));
                }

                // The first part ends in '/', so this yields serverUrl followed by
                // gameId/gameId.json, for example ".../test/test.json" in test mode.
                string server_path = Path.Combine(serverUrl, gameId + "/" + gameId + ".json");
                // The game list is downloaded even when a cache exists, so the newer server copy
                // replaces it.
                StartCoroutine(DownloadJson(server_path, 0));

                // Only the game list is read back from disk in Awake; the global promo becomes
                // available only after this download succeeds.
                server_path = serverUrl + "global.json";
                if (testCrossPromo) { server_path = serverUrl + "testglobal.json"; }
                StartCoroutine(DownloadGlobalJson(server_path, 0));
            }
        }

        /// <summary>
        /// Screens are ticked while active or still in transition, so a hide fade keeps running
        /// after IsActive turns false. The Unity bool checks skip screens that are not assigned.
        /// </summary>
        void Update() {
            if (mainScreen) {
                if (mainScreen.IsActive() || mainScreen.IsIntransition()) { mainScreen.Tick(); }
            }
            if (moreGamesScreen) {
                if (moreGamesScreen.IsActive() || moreGamesScreen.IsIntransition()) { moreGamesScreen.Tick(); }
            }
            if (singleScreen) {
                if (singleScreen.IsActive() || singleScreen.IsIntransition()) { singleScreen.Tick(); }
            }

            if (fullscreenPromo) {
                if (fullscreenPromo.IsActive() || fullscreenPromo.IsIntransition()) { fullscreenPromo.Tick(); }
            }
        }

        /// <summary>
        /// Listeners update immediately through colorsChanged, so components that started earlier
        /// pick up the new palette.
        /// </summary>
        public void SetColorConfiguration(Color primaryColor, Color secondaryColor, Color logoColor, Color textColor) {
            primary = primaryColor;
            secondary = secondaryColor;
            logo = logoColor;
            text = textColor;

            if (colorsChanged != null) {
                colorsChanged();
            }
        }


        /// <summary>
        /// Any value other than primary, secondary or logo falls through to the text colour.
        /// </summary>
        public Color GetColor(ColorType colorType) {
            if (colorType == ColorType.primary) { return primary; }
            if (colorType == ColorType.secondary) { return secondary; }
            if (colorType == ColorType.logo) { return logo; }
            return text;
        }


        public enum AssetType { video, previewImage, bannerImage, iconImage, largeImage}
        /// <summary>
        /// Shows nothing unless the global promo's images are on disk and it has not been shown
        /// before; callers get no result to tell which happened.
        /// </summary>
        public void ShowFullscreenPromo() {
            if (!disablePlugin) {
                ShowGlobalPromoIfAvailable();
            }
        }
        /// <summary>
        /// The whole promoGames array is passed, including games whose clip is not yet available.
        /// </summary>
        public void ShowMoreGames(float transitionDuration) {
            if (!disablePlugin) {
                    moreGamesScreen.gameObject.SetActive(true);
                    moreGamesScreen.MoveIn(transitionDuration, promoGames);
            }
        }

        /// <summary>
        /// The requested hook fires before availability is checked, so requests are counted even
        /// when nothing can be shown. Returns false when disabled or when GetPromoGame finds no
        /// game with a clip.
        /// </summary>
        public bool ShowSingleGame(float transitionTime, Vector2 offsetFromScreenCenter, float rotation) {
            if (!disablePlugin) {
                if (crosspromo_single_requested != null) {
                    crosspromo_single_requested();
                }else Debug.LogError("RCP: No callback for CrossPromo_Single_Requested, analytics not implemented?");

                PromoGameData data = GetPromoGame();
                if (data != null) {
                        singleScreen.gameObject.SetActive(true);
                        singleScreen.ShowSingleGameElement(transitionTime, offsetFromScreenCenter, rotation, data);
                    return true;
                } else return false;
            }else return false;
        }
        /// <summary>
        /// Returns true only when the single screen was active and a hide was started.
        /// </summary>
        public bool HideSingleGame(float transitionTime) {
            if (!disablePlugin) {
                if (singleScreen.IsActive()) {
                    singleScreen.HideSingleGameElement(transitionTime);
                    return true;
                } else return false;
            } else return false;
        }

        public void SetDrawerOverrideRect(RectTransform overrideRect) {
            mainScreen.overrideMenuRect = overrideRect;
        }

        /// <summary>
        /// Picks up to three games with clips. The drawer is shown before Setup receives the chosen
        /// data, and the method returns false when the plugin is disabled, the drawer is unassigned
        /// or no game qualifies.
        /// </summary>
        public bool ShowDrawer(float transitionTime) {
            if (!disablePlugin) {
                if (crosspromo_drawer_requested != null) {
                    crosspromo_drawer_requested();
                } else Debug.LogError("RCP: No callback for CrossPromo_Drawer_Requested, analytics not implemented?");

                //main screen
                if (mainScreen) {
                    // For example, five games with clips leave three after two random removals,
                    // and one game with a clip is shown alone.
                    List<PromoGameData> datas = GetPromoGames(3);
                    if (datas.Count > 0) {
                        mainScreen.gameObject.SetActive(true);
                        mainScreen.ShowDrawer(transitionTime);
                        mainScreen.Setup(datas);
                            return true;
                        } else return false;
                    } else {
                        Debug.LogWarning("RogueCrossPromo: Drawer not assigned!");
                        return false;
                    }
            }else return false;
        }
        public bool HideDrawer(float transitionTime) {
            if (!disablePlugin) {
                if (mainScreen) {
                    if (mainScreen.IsActive()) {
                        mainScreen.HideDrawer(transitionTime);
                        return true;
                    } else return false;
                } else {
                    Debug.LogWarning("RogueCrossPromo: Drawer not assigned!");
                    return false;
                }
            } else return false;
        }

        /// <summary>
        /// Opens the game's androidUrl; no analytics hook is fired in this method.
        /// </summary>
        public void OnClickedGame(PromoGameData gameData) {
            Application.OpenURL(gameData.androidUrl);
        }
        /// <summary>
        /// ShowMoreGames still checks disablePlugin, so the requested hook can fire even when
        /// nothing opens.
        /// </summary>
        public void OnClickedMoreGames() {
            if (crosspromo_moregames_requested != null) {
                crosspromo_moregames_requested();
            } else Debug.LogError("RCP: No callback for CrossPromo_MoreGames_Requested, analytics not implemented?");

            ShowMoreGames(0.2f);
        }
        /// <summary>
        /// Reports androidBundleId and then opens androidUrl. globalPromoGame is read directly,
        /// which holds when the screen was opened by ShowGlobalPromoIfAvailable.
        /// </summary>
        public void OnClickedFullscreenPromo() {
            string gameName = "";
            gameName = globalPromoGame.androidBundleId;

            string url = globalPromoGame.androidUrl;

            if (crosspromo_interstitial_clicked != null) {
                crosspromo_interstitial_clicked(gameName);
            } else Debug.LogError("RCP: No callback for CrossPromo_Interstitial_Clicked, analytics not implemented?");

            Application.OpenURL(url);
        }

        /// <summary>
        /// The callback runs synchronously with a null texture and an empty id for an empty name, a
        /// path outside the data folder or an exception. Otherwise it runs later from LoadTexture.
        /// On success the id echoes imageName, so callers can tell which request arrived.
        /// </summary>
        public void GetImage(string imageName, Action<Texture2D, PromoGameData, GlobalGameData, string> textureLoadedCallback, PromoGameData game, GlobalGameData globalGame) {
            try {
                if (string.IsNullOrEmpty(imageName)) {
                    textureLoadedCallback(null, game, globalGame, "");
                    return;
                }
                string imagePath = GetPathInDataFolder(imageName);
                if (imagePath == null) {
                    textureLoadedCallback(null, game, globalGame, "");
                    return;
                }
                StartCoroutine(LoadTexture(imagePath, textureLoadedCallback, game, globalGame, imageName));

            } catch (Exception e) {
                Debug.LogError(e);
                textureLoadedCallback(null, game, globalGame, "");
            }
        }
        /// <summary>
        /// Same contract as GetImage, but it delivers a Sprite built by LoadSprite.
        /// </summary>
        public void GetSprite(string spriteName, Action<Sprite, PromoGameData, GlobalGameData, string> spriteLoadedCallback, PromoGameData game, GlobalGameData globalGame) {
            try {
                if (string.IsNullOrEmpty(spriteName)) {
                    spriteLoadedCallback(null, game, globalGame, "");
                    return;
                }
                string spritePath = GetPathInDataFolder(spriteName);
                if (spritePath == null) {
                    spriteLoadedCallback(null, game, globalGame, "");
                    return;
                }
                StartCoroutine(LoadSprite(spritePath, spriteLoadedCallback, game, globalGame, spriteName));

            } catch (Exception e) {
                Debug.LogError(e);
                spriteLoadedCallback(null, game, globalGame, "");
            }
        }

        /// <summary>
        /// Runs as a coroutine so preparation can be awaited across frames.
        /// </summary>
        public void PlayVideo(UnityEngine.Video.VideoPlayer videoPlayer, string videoUrl) {
            StartCoroutine(PlayVideoFromUrl(videoPlayer, videoUrl));
        }


        #region Enumerators
        /// <summary>
        /// The path is turned into a file URI so UnityWebRequestTexture reads the cached file from
        /// local disk.
        /// </summary>
        IEnumerator LoadTexture(string path, Action<Texture2D, PromoGameData, GlobalGameData, string> callback, PromoGameData game, GlobalGameData globalGame, string textureId) {
            var uriBuilder = new UriBuilder(new Uri(path));
            uriBuilder.Scheme = "file";
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(uriBuilder.ToString());
            yield return www.SendWebRequest();
            // A failed read logs the error and reports a null texture with an empty id.
            if (www.isNetworkError || www.isHttpError) {
                Debug.Log(www.error);
                callback(null, game, globalGame, "");
            } else {
                Texture2D mytext = ((DownloadHandlerTexture)www.downloadHandler).texture;
                callback(mytext, game, globalGame, textureId);
            }
        }

        /// <summary>
        /// Like LoadTexture, but it wraps the texture in a sprite and reports null when no texture
        /// came back.
        /// </summary>
        IEnumerator LoadSprite(string path, Action<Sprite, PromoGameData, GlobalGameData, string> callback, PromoGameData game, GlobalGameData globalGame, string spriteId) {
            var uriBuilder = new UriBuilder(new Uri(path));
            uriBuilder.Scheme = "file";
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(uriBuilder.ToString());
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError) {
                Debug.Log(www.error);
                callback(null, game, globalGame, "");
            } else {
                Texture2D mytext = ((DownloadHandlerTexture)www.downloadHandler).texture;
                if (mytext) {
                    // The rect spans the whole texture and the pivot is its centre.
                    Sprite mySprite = Sprite.Create(mytext, new Rect(0.0f, 0.0f, mytext.width, mytext.height), new Vector2(0.5f, 0.5f));
                    callback(mySprite, game, globalGame, spriteId);
                } else {
                    callback(null, game, globalGame, "");
                }
            }
        }

        IEnumerator PlayVideoFromUrl(UnityEngine.Video.VideoPlayer videoPlayer, string videoUrl) {

            // An inactive player is left untouched; otherwise isPrepared is polled once per frame
            // and playback starts when it turns true.
            if (!videoPlayer.isActiveAndEnabled) { yield break; }

            videoPlayer.source = UnityEngine.Video.VideoSource.Url;
            videoPlayer.url = videoUrl;
            videoPlayer.Prepare();
            while (!videoPlayer.isPrepared) {
                yield return null;
            }
            videoPlayer.Play();
        }

        /// <summary>
        /// Download files
        /// </summary>
        IEnumerator DownloadJson(string url, int retry) {
            WWW www = new WWW(url);
            yield return www;
            // A null error means the request succeeded.
            if (www.error == null) {
                string folderDir = Application.persistentDataPath;
                string path = Path.Combine(folderDir, gameId + ".json");
                // The text is written to the cache before parsing, so the next Awake can load it
                // from disk.
                File.WriteAllText(path, www.text);
                SetupPromoGames(www.text);
            } else {
                if (showLog) { Debug.Log("RCP: Json download error: " + www.error); }
                // Requests with retry 0 and 1 schedule another one after 30 seconds, and retry 2
                // gives up, so there are at most three requests in total.
                if (retry < 2) {
                    if (showLog) { Debug.Log("RCP: Retrying json download in 30 seconds"); }
                    yield return new WaitForSeconds(30.0f);
                    StartCoroutine(DownloadJson(url, retry + 1));
                }
            }
        }

        /// <summary>
        /// Same download and retry flow as DownloadJson, but the text is cached as global.json and
        /// parsed by SetupGlobalPromo.
        /// </summary>
        IEnumerator DownloadGlobalJson(string url, int retry) {
            WWW www = new WWW(url);
            yield return www;
            if (www.error == null) {
                string folderDir = Application.persistentDataPath;
                string path = Path.Combine(folderDir, "global.json");
                File.WriteAllText(path, www.text);
                SetupGlobalPromo(www.text);
            } else {
                if (showLog) { Debug.Log("RCP: Global Json download error: " + www.error); }
                if (retry < 2) {
                    if (showLog) { Debug.Log("RCP: Retrying global json download in 30 seconds"); }
                    yield return new WaitForSeconds(30.0f);
                    StartCoroutine(DownloadGlobalJson(url, retry + 1));
                }
            }
        }

        /// <summary>
        /// The server path is serverUrl plus the normalized folderName, then "/video/" or
        /// "/image/", then the asset name. For example, folder "Cool Game" and clip "a.mp4" give
        /// serverUrl + "coolgame/video/a.mp4". Files are saved flat by asset name, so names must be
        /// unique across games.
        /// </summary>
        IEnumerator DownloadAsset(string assetName, PromoGame game, AssetType assetType, int retry) {
            string typeFolder;
            if (assetType == AssetType.video) { typeFolder = game.gameData.folderName.ToLower().Replace(" ", "") + "/video/"
                ; } else { typeFolder = game.gameData.folderName.ToLower().Replace(" ", "") + "/image/"; }

            WWW www = new WWW(serverUrl + typeFolder + assetName);
            yield return www;
            if (www.error == null) {
                string path = GetPathInDataFolder(assetName);
                if (path != null) {
                    File.WriteAllBytes(path, www.bytes);

                    // The flag turns true only after the bytes are on disk, so a game is never
                    // offered with a missing file.
                    SetAssetAvailability(assetType, game, true);
                } else if (showLog) { Debug.Log("RCP: Invalid asset name, " + assetName); }
            } else {
                if (showLog) { Debug.Log("RCP: Asset download error: " + www.error); }
                if (retry < 2) {
                    if (showLog) { Debug.Log("RCP: Retrying asset download in 30 seconds"); }
                    yield return new WaitForSeconds(30.0f);
                    StartCoroutine(DownloadAsset(assetName, game, assetType, retry + 1));
                }
            }
        }

        /// <summary>
        /// Global promo assets always come from the image folder; retries follow the same
        /// three-attempt rule.
        /// </summary>
        IEnumerator DownloadAsset(string assetName, GlobalGameData game, AssetType assetType, int retry) {
            string typeFolder = game.folderName.ToLower().Replace(" ", "") + "/image/";

            WWW www = new WWW(serverUrl + typeFolder + assetName);
            yield return www;
            if (www.error == null) {
                string path = GetPathInDataFolder(assetName);
                if (path != null) {
                    File.WriteAllBytes(path, www.bytes);

                    SetAssetAvailability(assetType, game, true);
                } else if (showLog) { Debug.Log("RCP: Invalid asset name, " + assetName); }
            } else {
                if (showLog) { Debug.Log("RCP: Asset download error: " + www.error); }
                if (retry < 2) {
                    if (showLog) { Debug.Log("RCP: Retrying asset download in 30 seconds"); }
                    yield return new WaitForSeconds(30.0f);
                    StartCoroutine(DownloadAsset(assetName, game, assetType, retry + 1));
                }
            }
        }
        #endregion


        #region Internals


        /// <summary>
        /// Get requested amount of different games randomly
        /// </summary>
        List<PromoGameData> GetPromoGames(int amount) {
            // Only games with clipAvailable are gathered, whatever their image flags. The result
            // can be shorter than amount, or empty.
            List<PromoGameData> returnData = new List<PromoGameData>();
            //gather all available ones
            for (int i = 0; i < promoGames.Length; i++) {
                if (promoGames[i].clipAvailable) {
                    returnData.Add(promoGames[i].gameData);
                }
            }
            //clean out random ones leaving only the requested amount
            while (returnData.Count > amount) {
                returnData.RemoveAt(UnityEngine.Random.Range(0, returnData.Count));
            }
            return returnData;
        }
        /// <summary>
        /// Get single random game
        /// </summary>
        PromoGameData GetPromoGame() {
            // Makes up to ten random probes and can return null even when a game has a clip. With
            // one clip among 20 games, about 60 percent of calls miss it. The length check
            // prevents Random.Range(0, 0).
            for (int i = 0; i < 10 && promoGames.Length > 0; i++) {
                int index = UnityEngine.Random.Range(0, promoGames.Length);
                if (promoGames[index].clipAvailable) {
                    return promoGames[index].gameData;
                }
            }
            return null;
        }

        /// <summary>
        /// An exception from parsing, or from a JSON without promoGameData, is logged before
        /// promoGames is reassigned, so the previous array stays in place.
        /// </summary>
        void SetupPromoGames(string jsonData) {
            try {
                PromoGameDataCollection gameDataCollection = JsonUtility.FromJson<PromoGameDataCollection>(jsonData);
                int amt = gameDataCollection.promoGameData.Length;
                promoGames = new PromoGame[amt];

                for (int i = 0; i < amt; i++) {
                    promoGames[i] = new PromoGame();
                    promoGames[i].gameData = new PromoGameData();
                    // The parsed object itself is stored, so gameData and the collection entry are
                    // the same instance.
                    promoGames[i].gameData = gameDataCollection.promoGameData[i];

                    // Each asset's flag is set true right away if the file is on disk; otherwise
                    // it stays false until its download finishes.
                    DownloadAssetIfNotOnDisk(promoGames[i].gameData.videoClip, AssetType.video, promoGames[i]);
                    DownloadAssetIfNotOnDisk(promoGames[i].gameData.bannerImage, AssetType.bannerImage, promoGames[i]);
                    DownloadAssetIfNotOnDisk(promoGames[i].gameData.iconImage, AssetType.iconImage, promoGames[i]);
                    DownloadAssetIfNotOnDisk(promoGames[i].gameData.videoPreviewImage, AssetType.previewImage, promoGames[i]);
                }
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }

        void SetupGlobalPromo(string jsonData) {
            try {
                globalPromoGame = JsonUtility.FromJson<GlobalGameData>(jsonData);
                // The promo counts as already shown when PlayerPrefs holds its folderName, so each
                // promo folder is shown once per device.
                globalPromoGame.shownToPlayer = string.Equals(PlayerPrefs.GetString("rcp_lastShownGlobalPromo", ""), globalPromoGame.folderName);
                // Uses the same normalization as gameId, so folder "Amazing Rogue Game" is
                // suppressed in game "amazingroguegame".
                if (globalPromoGame.folderName.ToLower().Replace(" ", "") == gameId) {
                    globalPromoGame.shownToPlayer = true;//dont promote current ongoing game
                }

                // Assets are fetched only for a promo that can still be shown.
                if (!globalPromoGame.shownToPlayer) {
                    DownloadAssetIfNotOnDisk(globalPromoGame.largeImage, AssetType.largeImage, globalPromoGame);
                    DownloadAssetIfNotOnDisk(globalPromoGame.iconImage, AssetType.iconImage, globalPromoGame);
                }

            } catch (Exception e) {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Resolves fileName inside the persistent data folder and returns null when the normalized
        /// result lands outside it, as with "../x.png". The trailing separator on the prefix stops
        /// a sibling folder whose name begins with the same text from matching. A null fileName
        /// makes Path.Combine throw ArgumentNullException.
        /// </summary>
        static string GetPathInDataFolder(string fileName) {
            string baseDir = Path.GetFullPath(Application.persistentDataPath);
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            return fullPath.StartsWith(prefix, StringComparison.Ordinal) ? fullPath : null;
        }

        /// <summary>
        /// An invalid name or a missing file clears the flag first, so the game cannot be picked
        /// until the file exists. Any existing file counts as available.
        /// </summary>
        void DownloadAssetIfNotOnDisk(string assetName, AssetType assetType, PromoGame game) {
            string image_file_path = GetPathInDataFolder(assetName);
            if (image_file_path == null) {
                if (showLog) { Debug.Log("RCP: Invalid asset name, " + assetName); }
                SetAssetAvailability(assetType, game, false);
                return;
            }
            FileInfo image_file = new FileInfo(image_file_path);
            if (image_file.Exists) {
                if (showLog) { Debug.Log("RCP: " + assetType + " already exists, " + assetName); }
                SetAssetAvailability(assetType, game, true);
            } else {
                if (showLog) { Debug.Log("RCP: Downloading " + assetType + ", " + assetName); }
                SetAssetAvailability(assetType, game, false);
                StartCoroutine(DownloadAsset(assetName, game, assetType, 0));
            }
        }
        /// <summary>
        /// Global-promo variant of the same check; the download writes into the same flat folder.
        /// </summary>
        void DownloadAssetIfNotOnDisk(string assetName, AssetType assetType, GlobalGameData game) {
            string image_file_path = GetPathInDataFolder(assetName);
            if (image_file_path == null) {
                if (showLog) { Debug.Log("RCP: Invalid asset name, " + assetName); }
                SetAssetAvailability(assetType, game, false);
                return;
            }
            FileInfo image_file = new FileInfo(image_file_path);
            if (image_file.Exists) {
                if (showLog) { Debug.Log("RCP: " + assetType + " already exists, " + assetName); }
                SetAssetAvailability(assetType, game, true);
            } else {
                if (showLog) { Debug.Log("RCP: Downloading " + assetType + ", " + assetName); }
                SetAssetAvailability(assetType, game, false);
                StartCoroutine(DownloadAsset(assetName, game, assetType, 0));
            }
        }

        /// <summary>
        /// Requires both images and an unseen promo. The promo is marked as shown and persisted
        /// before it is displayed, so it appears once even if the player never closes it. The
        /// fade-in takes 0.1 seconds.
        /// </summary>
        void ShowGlobalPromoIfAvailable() {
            if (globalPromoGame != null) {
                if (globalPromoGame.iconImageAvailable && globalPromoGame.largeImageAvailable && !globalPromoGame.shownToPlayer) {

                    if (crosspromo_interstitial_available != null) {
                        crosspromo_interstitial_available(globalPromoGame.androidBundleId);
                    } else Debug.LogError("RCP: No callback for CrossPromo_Interstitial_Available, analytics not implemented?");

                    globalPromoGame.shownToPlayer = true;
                    PlayerPrefs.SetString("rcp_lastShownGlobalPromo", globalPromoGame.folderName);
                    fullscreenPromo.gameObject.SetActive(true);
                    fullscreenPromo.ShowFullscreenPromo(0.1f, globalPromoGame);
                }
            }
        }

        /// <summary>
        /// Image types this class has no flag for, such as largeImage, are ignored.
        /// </summary>
        void SetAssetAvailability(AssetType assetType, PromoGame game, bool availability) {
            if (assetType == AssetType.video) {
                game.clipAvailable = availability;
            } else if (assetType == AssetType.bannerImage) {
                game.bannerImageAvailable = availability;
            } else if (assetType == AssetType.iconImage) {
                game.iconImageAvailable = availability;
            } else if (assetType == AssetType.previewImage) {
                game.previewImageAvailable = availability;
            }
        }
        /// <summary>
        /// Only the icon and large image flags exist here; other types are ignored.
        /// </summary>
        void SetAssetAvailability(AssetType assetType, GlobalGameData game, bool availability) {
            if (assetType == AssetType.iconImage) {
                game.iconImageAvailable = availability;
            } else if (assetType == AssetType.largeImage) {
                game.largeImageAvailable = availability;
            }
        }

        #endregion
    }
}
