// The host's part: the Intro scene's objects and their inspector values.
using EZCameraShake;
using MelteVan;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using static Example.Builder;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The intro timeline's length in seconds.</summary>
        public const float IntroDuration = 30f;

        static void Intro()
        {
            var camera = Obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(CameraShaker));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);

            var timeline = ScriptableObject.CreateInstance<PlayableAsset>();
            timeline.name = "IntroTimeline";
            timeline.duration = IntroDuration;
            var director = Add<PlayableDirector>("IntroTimeline");
            director.playableAsset = timeline;

            var canvas = Add<Canvas>("MasterCanvas").transform;
            var skip = Button("Skip", Element("SkipButtonElement", canvas).transform);

            // the privacy policy line at the bottom of the screen: a tap on it does not leave the intro
            var privacy = Add<TextMeshPro>("PrivacyPolicyText");
            privacy.text = "Privacy Policy";
            privacy.transform.position = new Vector3(0f, -4.5f, 0f);
            privacy.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4f, 0.6f);

            Obj("Analytics", null, typeof(Analytics_Master));
            var skipIntro = Add<SkipIntro>("SkipIntro");
            Inspector.Set(skipIntro, "playableDirector", director);
            Inspector.Set(skipIntro, "cameraShakeHandler", Add<CameraShakeHandler>("CameraShake"));
            Inspector.Set(skipIntro, "showSkipButton", true);
            Inspector.Set(skipIntro, "skipButton", skip.GetComponent<UnityEngine.UI.Button>());
            Inspector.Set(skipIntro, "privacyPolicyText", privacy);
        }
    }
}
