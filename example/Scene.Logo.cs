// The host's part: the Logo scene's objects and their inspector values.
using I2.Loc;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        static void Logo()
        {
            Persistent.Create();

            Add<Camera>("Main Camera").tag = "MainCamera";
            var canvas = Add<Canvas>("MasterCanvas").transform;
            var loading = Add<TextMeshProUGUI>("LoadingText", canvas);
            loading.gameObject.AddComponent<Localize>().mTerm = "Unsorted/Loading";

            var logo = Add<LoadFirstScene>("LoadFirstScene");
            Inspector.Set(logo, "logoVignette", Add<Image>("LogoVignette", canvas));
            // the logo waits on the wall clock: only where the game's time runs with it
            logo.logoDuration = Host.RealTime ? Host.LogoDuration : 0f;
            logo.loadingText = loading;
            logo.loadingTextLocalize = loading.GetComponent<Localize>();
        }
    }
}
