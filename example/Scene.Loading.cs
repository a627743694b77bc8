// The host's part: the Loading scene's objects and their inspector values.
using I2.Loc;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        static void Loading()
        {
            // This one object carries the listener, the MainCamera tag and the camera, and the
            // manager receives the same listener at the end.
            var listener = Add<AudioListener>("Main Camera");
            listener.tag = "MainCamera";
            listener.gameObject.AddComponent<Camera>();
            var canvas = Add<Canvas>("MasterCanvas").transform;

            // Each image below is made under the canvas and handed straight to its
            // LoadingScreenManager field.
            var manager = Add<LoadingScreenManager>("LoadingScreenManager");
            manager.background = Add<Image>("Background", canvas);
            manager.loadingIcon = Add<Image>("LoadingIcon", canvas);
            manager.loadingDoneIcon = Add<Image>("LoadingDoneIcon", canvas);
            manager.progressBar = Add<Image>("ProgressBar", canvas);
            var text = Add<TextMeshProUGUI>("LoadingText", canvas);
            // The manager reaches the loading text only through the Localize component added on
            // the TextMeshPro object.
            manager.loadingTextLocalize = text.gameObject.AddComponent<Localize>();
            // the black overlay that the scene fades through (in front of the rest)
            manager.fadeOverlay = Element("FadeOverlay", canvas);
            // Element gives only the overlay's object, so its Image is added here.
            manager.fadeOverlay.gameObject.AddComponent<Image>();
            // Unity's Single mode closes the loaded scenes when the next one loads.
            manager.loadSceneMode = LoadSceneMode.Single;
            manager.audioListener = listener;
        }
    }
}
