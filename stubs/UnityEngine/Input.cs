// Stand-in for the Unity engine (not the engine itself): Input holds what the host sets for the frame (mouse, keys, axes, touches, gyro, location).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        B = 98
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    // Degrees; set by the host.
    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    // Start() runs it (Running when isEnabledByUser, else Failed); Stop() stops it. The host sets the rest.
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; set; }
        public LocationInfo lastData { get; set; }

        public void Start()
        {
            status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    // One-frame flags (button/key down) stay true until EndFrame, which the host calls at the end of each frame.
    public static class Input
    {
        static Vector3 m_MousePosition;
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touches = new Touch[0];
        static readonly Gyroscope m_Gyro = new Gyroscope();
        static readonly LocationService m_Location = new LocationService();

        public static Vector3 mousePosition
        {
            get { return m_MousePosition; }
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Gyroscope gyro
        {
            get { return m_Gyro; }
        }

        public static LocationService location
        {
            get { return m_Location; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < down.Length && down[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        // Host side.
        public static void SetMousePosition(Vector3 position)
        {
            m_MousePosition = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button])
            {
                down[button] = true;
            }
            held[button] = pressed;
        }

        public static void SetKeyDown(KeyCode key)
        {
            keysDown.Add(key);
        }

        // Kept until set again. A touch in phase Began also counts as a press of mouse button 0 at its position.
        public static void SetTouches(params Touch[] newTouches)
        {
            touches = newTouches ?? new Touch[0];
            foreach (Touch t in touches)
            {
                if (t.phase == TouchPhase.Began)
                {
                    down[0] = true;
                    m_MousePosition = t.position;
                    break;
                }
            }
        }

        public static void EndFrame()
        {
            for (int i = 0; i < down.Length; i++)
            {
                down[i] = false;
            }
            keysDown.Clear();
        }
    }
}
