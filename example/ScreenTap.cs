// The host's part: a tap on the screen as Unity's input and event system deliver it. The mouse button (the touch) goes
// down at a screen point for a frame and up again; on the way up the event system sends a pointer click to the object
// under the point (a 2D collider the main camera sees there, as a Physics2DRaycaster finds it).
using UnityEngine;
using UnityEngine.EventSystems;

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
            var camera = Camera.main;
            var hit = camera != null ? Physics2D.GetRayIntersection(camera.ScreenPointToRay(screenPoint)) : default;
            if (hit.collider != null)
            {
                var data = new PointerEventData(EventSystem.current) { position = screenPoint };
                ExecuteEvents.ExecuteHierarchy(hit.collider.gameObject, data, ExecuteEvents.pointerClickHandler);
            }
            Host.Wait(Host.FrameTime);
        }
    }
}
