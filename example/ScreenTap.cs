// The host's part: a tap on the screen as Unity's input delivers it. The mouse button (the touch) goes down at a screen
// point for a frame and up again; the scripts read it there (OpenHyperlinks in LateUpdate). The scenes give the event
// system no raycaster for world-space objects, so no pointer click goes with it and a tap acts once.
using UnityEngine;

namespace Example
{
    public static class ScreenTap
    {
        public static void At(Vector2 screenPoint)
        {
            EngineHost.SetMousePosition(screenPoint);
            EngineHost.SetMouseButton(0, true);
            Host.Wait(Host.FrameTime);
            EngineHost.SetMouseButton(0, false);
            Host.Wait(Host.FrameTime);
        }
    }
}
