// Stand-in for Unity's Input: the device's orientation (set by the host or tests) and keys released this frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();

        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyUp(KeyCode key)
        {
            return _keysUp.Contains(key);
        }

        internal static void SetKeyUp(KeyCode key)
        {
            _keysUp.Add(key);
        }

        internal static void ClearFrame()
        {
            _keysUp.Clear();
        }
    }
}
