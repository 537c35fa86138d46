// A plain stand-in for the engine (Unity): its input, with only the members that the project calls.
// The host says what is held in each frame with SetFrame; Down and Up compare it with the frame
// before, as the engine does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Joystick1Button8 = 1008,
        Joystick1Button9,
        Joystick1Button10,
        Joystick1Button11
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static HashSet<string> buttons = new HashSet<string>();
        private static HashSet<string> lastButtons = new HashSet<string>();
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();
        private static bool mouseButton;
        private static bool lastMouseButton;
        private static Touch[] touches = new Touch[0];

        /// <summary>
        /// Settable here for the host; in Unity mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Host side: what is held in the next frame. Axes not named read 0.
        /// </summary>
        public static void SetFrame(IEnumerable<string> heldButtons = null, IEnumerable<KeyCode> heldKeys = null,
            IDictionary<string, float> axisValues = null, bool leftMouseButton = false, Touch[] frameTouches = null)
        {
            lastButtons = buttons;
            buttons = new HashSet<string>(heldButtons ?? new string[0]);
            lastKeys = keys;
            keys = new HashSet<KeyCode>(heldKeys ?? new KeyCode[0]);
            axes = new Dictionary<string, float>(axisValues ?? new Dictionary<string, float>());
            lastMouseButton = mouseButton;
            mouseButton = leftMouseButton;
            touches = frameTouches ?? new Touch[0];
        }

        /// <summary>
        /// A name that is not held just reads false here, and GetAxisRaw reads 0 for an axis it was
        /// not given; Unity throws ArgumentException for a button or axis that is not set up in its
        /// input settings.
        /// </summary>
        public static bool GetButton(string name)
        {
            return buttons.Contains(name);
        }

        public static bool GetButtonDown(string name)
        {
            return buttons.Contains(name) && !lastButtons.Contains(name);
        }

        public static bool GetButtonUp(string name)
        {
            return !buttons.Contains(name) && lastButtons.Contains(name);
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !lastKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !keys.Contains(key) && lastKeys.Contains(key);
        }

        public static float GetAxisRaw(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }

        /// <summary>
        /// Only button 0 ever reports here; in Unity, buttons 1 and 2 are the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseButton && !lastMouseButton;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !mouseButton && lastMouseButton;
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }
}
