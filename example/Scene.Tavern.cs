// The host's part: the Tavern scene's objects and their inspector values.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Tavern()
        {
        }
    }
}
