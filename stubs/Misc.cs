// Stand-ins for small outside scripts: BoxBlur (a camera blur effect, switched on and off only),
// UnityStandardAssets.Utility.FPSCounter (a bare component: nothing reads a frame count), and namespaces the
// game names in usings without using their types (EasyMobile, BayatGames.SaveGameFree).
using UnityEngine;

public class BoxBlur : MonoBehaviour { }

namespace UnityStandardAssets.Utility
{
    /// <summary>
    /// Empty in this stub; the Standard Assets FPSCounter writes the frame rate into a Text
    /// component.
    /// </summary>
    public class FPSCounter : MonoBehaviour { }
}

namespace EasyMobile { internal static class Placeholder { } }
namespace BayatGames.SaveGameFree { internal static class Placeholder { } }
