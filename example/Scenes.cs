// The host's part: the scene list (build index, name, builder), as Unity's build settings hold it.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene(0, "Logo", Logo);
            EngineHost.RegisterScene(1, "Loading", Loading);
            EngineHost.RegisterScene(2, "Intro", Intro);
            EngineHost.RegisterScene(3, "Tavern", Tavern);
            EngineHost.RegisterScene(4, "TL1", () => Level(0));
            EngineHost.RegisterScene(5, "Episode1", () => Level(1));
        }
    }
}
