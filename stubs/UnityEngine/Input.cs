// Engine stand-in: a plain replacement for UnityEngine.Input, fed by the host. No part of the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        RightShift = 303,
        LeftShift = 304,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static bool mouseHeld, mousePressed, mouseReleased;
        private static GameObject mouseTarget;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        // Host hooks (stand-in only): a key pressed is down this frame and held until released.
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        // The left mouse button (or a touch) pressed and released at mousePosition; a press also held through the frame.
        public static void PressMouseButton()
        {
            if (!mouseHeld) mousePressed = true;
            mouseHeld = true;
        }

        public static void ReleaseMouseButton()
        {
            if (mouseHeld) mouseReleased = true;
            mouseHeld = false;
        }

        // Called by the engine before Update: OnMouseDown/OnMouseDrag/OnMouseUp to the collider under the mouse, as Unity sends them.
        internal static void BeginFrame()
        {
            if (mousePressed)
            {
                mouseTarget = null;
                Camera camera = Camera.main;
                if (camera != null)
                {
                    RaycastHit nearest = default;
                    foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(mousePosition), float.PositiveInfinity))
                        if (nearest.collider == null || hit.distance < nearest.distance) nearest = hit;
                    if (nearest.collider != null) mouseTarget = nearest.collider.gameObject;
                }
                if (mouseTarget) Engine.SendMessage(mouseTarget, "OnMouseDown", null);
            }
            if (mouseTarget && mouseHeld && !mousePressed) Engine.SendMessage(mouseTarget, "OnMouseDrag", null);
            if (mouseReleased)
            {
                if (mouseTarget) Engine.SendMessage(mouseTarget, "OnMouseUp", null);
                mouseTarget = null;
            }
        }

        // Called by the engine at the end of each frame: down and up last one frame.
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mousePressed = mouseReleased = false;
        }
    }
}
