// The host's part: a level scene's objects and their inspector values (TL1 in episode 0, Episode1...).
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Level(int episode)
        {
        }
    }
}
