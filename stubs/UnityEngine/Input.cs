// Stand-in for the Unity engine's Input and GUI (UnityEngine): no touches by default, settable by tests; immediate-mode GUI draws nothing.
namespace UnityEngine
{
    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Ended = 3, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; }
        // Keys pressed down in the current frame; tests add to it, the frame loop clears it.
        public static readonly System.Collections.Generic.List<KeyCode> keysDown = new System.Collections.Generic.List<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
    }
}
