// Stand-in for the Unity engine: Time, Screen, Input and Touch, as state the host sets per frame.
namespace UnityEngine
{
    public static class Time
    {
        static double now;   // kept in double so that many small steps add up exactly enough

        public static float time => (float)now;
        public static float deltaTime { get; internal set; } = 1 / 30f;
        public static float fixedDeltaTime => 0.02f;

        internal static void Advance(float step) { now += step; }
        internal static void Reset() { now = 0; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public struct Touch
    {
        public Touch(Vector2 position, Vector2 deltaPosition)
        {
            this.position = position;
            this.deltaPosition = deltaPosition;
        }

        public Vector2 position { get; set; }
        /// <summary>The move since the last frame.</summary>
        public Vector2 deltaPosition { get; set; }
    }

    /// <summary>Mouse buttons, mouse position and touches as the host sets them: a button's Down or Up
    /// holds for the frame after the change; touches stay until changed, their deltaPosition only for
    /// the next frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        public static void SetMouseButton(int button, bool isDown)
        {
            if (held[button] == isDown) return;
            held[button] = isDown;
            if (isDown) down[button] = true;
            else up[button] = true;
        }

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The fingers now on the screen; none clears them.</summary>
        public static void SetTouches(params Touch[] t) { touches = (Touch[])t.Clone(); }

        internal static void EndFrame()
        {
            System.Array.Clear(down, 0, 3);
            System.Array.Clear(up, 0, 3);
            for (int i = 0; i < touches.Length; i++) touches[i].deltaPosition = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            System.Array.Clear(held, 0, 3);
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
