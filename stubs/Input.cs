// Stand-in for the game engine's input device, scenes, UI and free-look camera (not the
// engine's code): input is read from the state the host sets before a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();

        internal static void NextFrame()
        {
            lastKeys = keys; keys = new HashSet<KeyCode>(Host.Keys);
            lastButtons = buttons; buttons = new HashSet<string>(Host.Buttons);
        }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition => Host.MousePosition;

        // "Horizontal" and "Vertical" follow the keys, as the engine's default input settings do.
        public static float GetAxis(string name)
        {
            if (name == "Horizontal") return Key(KeyCode.D, KeyCode.RightArrow) - Key(KeyCode.A, KeyCode.LeftArrow);
            if (name == "Vertical") return Key(KeyCode.W, KeyCode.UpArrow) - Key(KeyCode.S, KeyCode.DownArrow);
            return Host.Axes.TryGetValue(name, out float v) ? v : 0f;
        }
        static float Key(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public static class SceneManager
    {
        static string active = "";
        // Loads a scene that the host has registered under that name, at the end of the frame.
        public static void LoadScene(string sceneName) { active = sceneName; Host.LoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = active }; }
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace and use nothing from it.
    internal static class Empty { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { }
}

namespace Cinemachine
{
    public struct AxisState
    {
        public float Value;
        public float m_MaxSpeed;
    }
    public class CinemachineFreeLook : UnityEngine.Behaviour
    {
        public AxisState m_XAxis;
        public AxisState m_YAxis;
        public UnityEngine.Transform LookAt;
    }
}
