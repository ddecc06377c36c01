// Stand-in for the Unity engine's application services, scenes, events, input enums and UI
// components: plain values that the scripts read and write, and the host wires.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath => Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity3d");

        public static void Quit() => Engine.QuitCalled = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept only in memory for the life of the process and are never written to
        /// disk, as Unity's PlayerPrefs are.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public enum KeyCode { None = 0, Q = 113, R = 114, F12 = 293, Mouse0 = 323, Mouse1 = 324 }

    public enum CursorLockMode { None, Locked, Confined }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Only the rect's position is subtracted, and the camera and the rect's rotation,
            // scale and pivot are ignored, while Unity's version takes them into account.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex) => Load(new Scene { name = Engine.Scenes.ElementAtOrDefault(sceneBuildIndex) ?? "", buildIndex = sceneBuildIndex });

        public static void LoadScene(string sceneName) => Load(new Scene { name = sceneName, buildIndex = Array.IndexOf(Engine.Scenes, sceneName) });

        static void Load(Scene scene)
        {
            // Root objects are destroyed and sceneLoaded is raised immediately, whereas Unity
            // finishes a LoadScene on the next frame.
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray()) Object.DestroyNow(go);
            active = scene;
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class StandaloneInputModule : Behaviour
    {
        public bool forceModuleActive;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public RectTransform rectTransform => transform as RectTransform;
    }
}
