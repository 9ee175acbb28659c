// A plain stand-in for the Unity engine: screen, input, time, application, scenes, prefs, log and the small types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>
        /// The fullscreen flag is ignored here, while Unity switches to or from fullscreen as
        /// asked.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    // Set by EngineLoop.Click, Press and Release: a press shows in the next frame, a release in the frame after.
    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        internal static bool held, down, up, pressNext, releaseNext, releaseAfterPress;
        /// <summary>
        /// Only button 0 exists here, while Unity also reports the right and middle buttons as 1
        /// and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && held;

        internal static void NextFrame()
        {
            up = releaseNext && held;
            if (releaseNext) held = releaseNext = false;
            down = pressNext;
            if (pressNext) { held = true; pressNext = false; releaseNext = releaseAfterPress; releaseAfterPress = false; }
        }
        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            held = down = up = pressNext = releaseNext = releaseAfterPress = false;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum SystemLanguage { Czech, English, French, German, Portuguese, Russian, Slovak, Spanish, Ukrainian, Unknown }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; }
        public static string dataPath => AppContext.BaseDirectory + "Data";
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;

        // The scene loads at the end of the frame.
        public static void LoadLevel(string name) => EngineLoop.sceneToLoad = name;
        public static void LoadLevel(int index) => LoadLevel(EngineLoop.Scenes.GetAt(index).Key);
        /// <summary>
        /// Records and logs the link without opening it, unlike Unity, which opens it in the
        /// default browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            EngineLoop.OpenedURLs.Add(url);
            Debug.Log("OpenURL " + url);
        }
        /// <summary>
        /// Here the process keeps running with only a flag set, whereas a Unity player closes.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
            Debug.Log("Quit");
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    // Kept in memory.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // A button is pressed when the mouse went down inside its rectangle this frame (GUI y runs down from the top).
    public static class GUI
    {
        /// <summary>
        /// Draws nothing, ignores the text and fires on mouse down, whereas Unity draws a labelled
        /// button and reports the click on mouse release.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
            return Input.GetMouseButtonDown(0) && x >= position.x && x < position.x + position.width && y >= position.y && y < position.y + position.height;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Application.LoadLevel(sceneName);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.Networking
{
    // Placeholder: the game imports this namespace and uses nothing from it.
    public class UnityWebRequest { }
}
