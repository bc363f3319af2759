// Stand-in for the Unity engine: the legacy Input manager, as state that a run or a test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Backspace, Delete, Tab, Clear, Return, Pause, Escape, Space, Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals, UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Exclaim, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash, Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu, Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19, Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19, Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19, Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4, Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9, Joystick3Button10, Joystick3Button11, Joystick3Button12, Joystick3Button13, Joystick3Button14, Joystick3Button15, Joystick3Button16, Joystick3Button17, Joystick3Button18, Joystick3Button19, Joystick4Button0, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4, Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9, Joystick4Button10, Joystick4Button11, Joystick4Button12, Joystick4Button13, Joystick4Button14, Joystick4Button15, Joystick4Button16, Joystick4Button17, Joystick4Button18, Joystick4Button19 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch { public int fingerId; public Vector2 position, deltaPosition; public TouchPhase phase; public int tapCount; }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public class Gyroscope { public bool enabled; public Quaternion attitude = Quaternion.identity; public Vector3 rotationRate, gravity, userAcceleration; }
    public class Compass { public bool enabled; public float trueHeading, magneticHeading, headingAccuracy; }
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public struct LocationInfo { public float latitude, longitude; public double timestamp; }
    /// <summary>
    /// Start and Stop have empty bodies here, so status stays as a run or test last set it, while
    /// Unity's Start begins location updates and moves status through Initializing to Running or
    /// Failed.
    /// </summary>
    public class LocationService { public bool isEnabledByUser; public LocationServiceStatus status; public LocationInfo lastData; public void Start() { } public void Stop() { } }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>(), up = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> buttonDown = new Dictionary<string, int>(), buttonUp = new Dictionary<string, int>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.ContainsValue(Time.frameCount);
        public static int touchCount => touches.Length;
        public static Touch[] touches { get; set; } = new Touch[0];
        /// <summary>
        /// Always false in this stub, while Unity reports whether the device running the player
        /// supports touch.
        /// </summary>
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool mousePresent => true;
        public static Vector3 acceleration { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Compass compass { get; } = new Compass();
        public static LocationService location { get; } = new LocationService();
        public static bool compensateSensors { get; set; }

        /// <summary>Presses a key for the next frame: GetKeyDown is true during that frame, GetKey until Release.</summary>
        public static void Press(KeyCode key) { held.Add(key); down[key] = Time.frameCount + 1; }
        public static void Release(KeyCode key) { held.Remove(key); up[key] = Time.frameCount + 1; }
        /// <summary>Sets an axis or a button (non-zero is held): a button going to held is down for the next frame, to zero up.</summary>
        public static void SetAxis(string name, float value)
        {
            if ((GetAxis(name) != 0f) != (value != 0f)) (value != 0f ? buttonDown : buttonUp)[name] = Time.frameCount + 1;
            axes[name] = value;
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); buttonDown.Clear(); buttonUp.Clear(); touches = new Touch[0]; location.status = LocationServiceStatus.Stopped; location.lastData = default; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => up.TryGetValue(key, out var f) && f == Time.frameCount;
        /// <summary>
        /// A name that does not parse as a KeyCode gives false here, while Unity throws an
        /// ArgumentException for an unknown key name.
        /// </summary>
        public static bool GetKey(string key) => Enum.TryParse<KeyCode>(key, true, out var k) && GetKey(k);
        public static bool GetKeyDown(string key) => Enum.TryParse<KeyCode>(key, true, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string key) => Enum.TryParse<KeyCode>(key, true, out var k) && GetKeyUp(k);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// An axis that was never set reads as 0 in this stub, while Unity throws an
        /// ArgumentException for an axis missing from the input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        /// <summary>
        /// Returns the same value as GetAxis here, while Unity smooths GetAxis and leaves
        /// GetAxisRaw unsmoothed.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetButton(string name) => GetAxis(name) != 0f;
        public static bool GetButtonDown(string name) => buttonDown.TryGetValue(name, out var f) && f == Time.frameCount;
        public static bool GetButtonUp(string name) => buttonUp.TryGetValue(name, out var f) && f == Time.frameCount;
        public static Touch GetTouch(int i) => touches[i];
        /// <summary>
        /// Always empty here, while Unity lists the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() => new string[0];
    }
}
