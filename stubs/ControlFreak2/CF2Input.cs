// Stand-in for the Control Freak 2 input package: the host presses and releases keys and mouse
// buttons (KeyCode.Mouse0, Mouse1); a key is down only in the frame after it was pressed.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();

        public static void Press(KeyCode key)
        {
            held.Add(key);
            downFrame[key] = Time.frameCount + 1;
        }

        public static void Release(KeyCode key) => held.Remove(key);

        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public static class CFCursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
}
