using UnityEngine;

namespace MelteVan
{
    /// <summary>
    /// The knight's controls, read while held: Player_Input jumps once per press (jumpOnlyOnce waits
    /// for the jump to be released), and a jump held while landing is not lost.
    /// Jump: Space, Up arrow or the left mouse button (touch). Stop (search, use, cross): S, Down arrow
    /// or the right mouse button. Debug time scale: D.
    /// </summary>
    public static class InputManager
    {
        public static bool Jump()
        {
            return Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.UpArrow) || Input.GetMouseButton(0);
        }

        public static bool Stop()
        {
            return Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || Input.GetMouseButton(1);
        }

        public static bool DebugButton()
        {
            return Input.GetKey(KeyCode.D);
        }
    }
}
