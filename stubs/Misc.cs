// Stand-ins for small outside scripts: BoxBlur (a camera blur effect, switched on and off only),
// UnityStandardAssets.Utility.FPSCounter (counts frames per second), and namespaces the game names in
// usings without using their types (EasyMobile, Talvafen.Utils, KeyValueStorage, BayatGames.SaveGameFree).
using UnityEngine;

public class BoxBlur : MonoBehaviour { }

namespace UnityStandardAssets.Utility
{
    public class FPSCounter : MonoBehaviour
    {
        public float fps;
        float elapsed;
        int frames;

        void Update()
        {
            frames++;
            elapsed += Time.unscaledDeltaTime;
            if (elapsed < 0.5f) return;
            fps = frames / elapsed;
            frames = 0;
            elapsed = 0f;
        }
    }
}

namespace EasyMobile { internal static class Placeholder { } }
namespace Talvafen.Utils { internal static class Placeholder { } }
namespace KeyValueStorage { internal static class Placeholder { } }
namespace BayatGames.SaveGameFree { internal static class Placeholder { } }
