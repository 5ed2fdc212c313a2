// Stand-in for Unity's UnityEngine.Input: the mouse (button 0) and touches, set by the host
// through SetMouse / SetTouches; the button's down and up edges are worked out once a frame.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static bool heldNext, held, down, up;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        /// <summary>Host: pointer position now, button state from the next frame on.</summary>
        public static void SetMouse(Vector3 screenPosition, bool buttonHeld)
        {
            mousePosition = screenPosition;
            heldNext = buttonHeld;
        }

        /// <summary>Host: the touches the game sees until set again.</summary>
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }

        /// <summary>Start of a frame: the button's state and edges for this frame.</summary>
        internal static void NextFrame()
        {
            down = heldNext && !held;
            up = !heldNext && held;
            held = heldNext;
        }

        internal static void Reset()
        {
            heldNext = held = down = up = false;
            mousePosition = Vector3.zero;
            touchList = new Touch[0];
        }
    }
}
