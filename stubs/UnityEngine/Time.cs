// Stand-in for the Unity engine's clock and keyboard (Time, Input, KeyCode): Unity cannot run here,
// so Engine.Frame advances the clock and the host sets the keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        // Kept in decimal so that frames of 0.02 s add up to whole seconds exactly.
        internal static decimal scaled;
        internal static decimal unscaled;
        internal static decimal sinceLoad;
        private static float scale = 1f;

        public static float time
        {
            get { return (float)scaled; }
        }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaled; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)sinceLoad; }
        }

        internal static void Advance(float delta)
        {
            decimal step = (decimal)delta * (decimal)scale;
            unscaled += (decimal)delta;
            scaled += step;
            sinceLoad += step;
            deltaTime = (float)step;
            unscaledDeltaTime = delta;
        }

        internal static void Reset()
        {
            scaled = unscaled = sinceLoad = 0;
            scale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        // True during the first frame after the key became held.
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (!isHeld)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
        }
    }
}
