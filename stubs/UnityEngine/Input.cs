// Stand-in for the engine's Input: nothing is pressed or touched unless a host or test sets it with the Set* calls below; the first
// touch is also reported as the left mouse button at its position, as the engine does on a touch screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        // A press or release set from outside is reported as Down/Up during the next frame the loop runs.
        private struct Button
        {
            public bool pressed;
            public int changeFrame;
        }

        private static readonly Dictionary<int, Button> mouse = new Dictionary<int, Button>();
        private static readonly Dictionary<KeyCode, Button> keys = new Dictionary<KeyCode, Button>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touchList = new Touch[0];
        private static Vector3 pointer;

        /// <summary>Pointer position in screen pixels: the first touch's, else the last set; stand-in: settable.</summary>
        public static Vector3 mousePosition
        {
            get => touchList.Length > 0 ? (Vector3)touchList[0].position : pointer;
            set => pointer = value;
        }

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetMouseButton(int button) => State(button, out var b) && b.pressed;
        public static bool GetMouseButtonDown(int button) => State(button, out var b) && b.pressed && b.changeFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => State(button, out var b) && !b.pressed && b.changeFrame == Time.frameCount;

        private static bool State(int button, out Button b)
        {
            if (button == 0 && touched.changeFrame > 0)
            {
                b = touched;
                return true;
            }
            return mouse.TryGetValue(button, out b);
        }

        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var b) && b.pressed && b.changeFrame == Time.frameCount;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        /// <summary>Stand-in only: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => Set(mouse, button, pressed);

        /// <summary>Stand-in only: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed) => Set(keys, key, pressed);

        /// <summary>Stand-in only: sets an axis value (e.g. "Mouse ScrollWheel"); 0 until set.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Stand-in only: the touches now on the screen (none by default).</summary>
        public static void SetTouches(params Touch[] current)
        {
            touchList = current ?? new Touch[0];
            if (touchList.Length > 0) pointer = touchList[0].position;
            if (touched.pressed != touchList.Length > 0)
                touched = new Button { pressed = touchList.Length > 0, changeFrame = Time.frameCount + 1 };
        }

        // The left button as the touches give it.
        private static Button touched;

        internal static void Reset()
        {
            mouse.Clear();
            keys.Clear();
            axes.Clear();
            touchList = new Touch[0];
            touched = default;
            pointer = default;
        }

        private static void Set<T>(Dictionary<T, Button> table, T id, bool pressed)
        {
            table.TryGetValue(id, out var b);
            if (b.pressed == pressed) return;
            table[id] = new Button { pressed = pressed, changeFrame = Time.frameCount + 1 };
        }
    }
}
