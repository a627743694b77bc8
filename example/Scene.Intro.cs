// The host's part: the Intro scene's objects and their inspector values.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Intro()
        {
        }
    }
}
