// Stand-in for the game engine's runtime services: time, input, application, saved preferences, log, attributes,
// coroutine waits and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
    }

    public enum KeyCode { None, Escape }

    /// <summary>Mouse button 0 and keys; the host presses and releases them between frames.</summary>
    public static class Input
    {
        static bool held, down, up;
        static KeyCode keyDown;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked in this stub, so buttons 1 and 2 always read false, unlike
        /// Unity, which reports all three mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Only the last key pressed in a frame is kept here, whereas Unity's GetKeyDown reports
        /// every key pressed that frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keyDown == key;

        public static void Press(Vector2 position) { mousePosition = position; held = down = true; }
        public static void Move(Vector2 position) => mousePosition = position;
        public static void Release() { if (held) up = true; held = false; }
        public static void PressKey(KeyCode key) => keyDown = key;
        internal static void EndFrame() { down = up = false; keyDown = KeyCode.None; }
        internal static void Reset() { EndFrame(); held = false; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>Set once Quit has run; the host then ends its loop.</summary>
        public static bool hasQuit;

        public static void Quit()
        {
            if (hasQuit) return;
            Engine.Broadcast("OnApplicationQuit");
            hasQuit = true;
        }

        /// <summary>The system taking or giving back the focus, told to every behaviour.</summary>
        public static void SetFocus(bool focus) => Engine.Broadcast("OnApplicationFocus", focus);

        /// <summary>The system pausing or resuming the app, told to every behaviour.</summary>
        public static void SetPause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();

        /// <summary>Reads the lines "key TAB i|s TAB value" that Save writes.</summary>
        public static void Load(string file)
        {
            if (!File.Exists(file)) return;
            foreach (var parts in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                values[parts[0]] = parts[1] == "i" ? int.Parse(parts[2]) : parts[2];
        }

        public static void Save(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, values.Select(p => $"{p.Key}\t{(p.Value is int ? "i" : "s")}\t{p.Value}"));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    /// <summary>
    /// The header and tooltip texts are dropped in this stub; Unity keeps them in the attributes'
    /// header and tooltip fields for its inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the last scene, lets build make the new scene's objects, then wakes them.</summary>
        public static void LoadScene(string sceneName, Action build)
        {
            Debug.Log("scene " + sceneName);
            Engine.Load(build);
        }
    }
}
