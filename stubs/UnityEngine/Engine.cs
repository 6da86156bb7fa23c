// Stand-in for the Unity player: the scene, the frame loop (input, Start, Update, coroutines, invokes, physics,
// Destroy and LoadLevel, which send OnDestroy), Time, Input, Application, Debug and the output lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static TextWriter Out = Console.Out;
        public static bool Quit;
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<GameObject> destroy = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Invoke> invokes = new List<Invoke>();
        internal static bool load;
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static Action builder;
        static bool first;

        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public bool done; }
        internal class Invoke { public MonoBehaviour owner; public string method; public double next; public float rate; }

        // A new run: prefs and sign-in are gone, the builder makes the scene and its first frame runs.
        public static void Start(Action build)
        {
            builder = build;
            PlayerPrefs.prefs.Clear();
            Social.Active = null;
            Quit = false;
            first = true;
            Load();
            Frame();
        }

        // Keeps a prefab's hierarchy out of the scene: it is only copied by Instantiate.
        public static GameObject Prefab(GameObject go)
        {
            scene.Remove(go);
            foreach (var child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        internal static void Write(string kind, object text)
        {
            Out.WriteLine(kind + " " + (text + "").Replace("\n", "\\n"));
        }

        static void Load()
        {
            foreach (var go in scene) Gone(go);
            scene.Clear();
            routines.Clear();
            invokes.Clear();
            contacts.Clear();
            builder();
        }

        internal static IEnumerable<Component> Live()
        {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
        }

        internal static void Send(Component c, string method, params object[] args)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && m.GetParameters().Length == args.Length) m.Invoke(c, args);
        }

        public static void Pause(bool paused)
        {
            foreach (var b in Live().OfType<MonoBehaviour>()) Send(b, "OnApplicationPause", paused);
            Frame();
        }

        public static void Frame(bool fire = false, KeyCode? key = null, Vector2? touch = null)
        {
            Time.now += Time.deltaTime;
            Input.fire = fire;
            Input.key = key;
            Input.touches = touch == null ? new Touch[0] : new[] { new Touch { phase = TouchPhase.Ended, position = touch.Value } };
            if (first)
            {
                first = false;
                foreach (var b in Live().OfType<MonoBehaviour>()) Send(b, "OnApplicationPause", false);
            }
            var live = Live().OfType<MonoBehaviour>().ToList();
            foreach (var b in live.Where(b => b.enabled && !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in live.Where(b => b.enabled && b.started && b.gameObject.activeInHierarchy))
                Send(b, "Update");
            // Routines started here run too. A yielded WWW is already done, so the routine goes on at once; null waits
            // for the next frame.
            for (int i = 0; i < routines.Count; i++)
            {
                var r = routines[i];
                do r.done = r.owner.gameObject.destroyed || !r.body.MoveNext();
                while (!r.done && r.body.Current is WWW);
            }
            routines.RemoveAll(r => r.done);
            foreach (var i in invokes.ToList())
                if (i.owner.gameObject.destroyed) invokes.Remove(i);
                else if (i.next <= Time.now + 1e-6)
                {
                    i.next += i.rate;
                    Send(i.owner, i.method);
                }
            foreach (var c in Live()) c.Step();
            Physics2D.Triggers(contacts);
            foreach (var go in destroy) Remove(go);
            destroy.Clear();
            if (load)
            {
                load = false;
                Load();
            }
        }

        static void Gone(GameObject go)
        {
            go.destroyed = true;
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.started)) Send(b, "OnDestroy");
        }

        static void Remove(GameObject go)
        {
            Gone(go);
            scene.Remove(go);
            foreach (var child in go.transform.children.ToList()) Remove(child.gameObject);
            go.transform.SetParent(null, false);
        }
    }

    public static class Time
    {
        internal static double now;

        public static float deltaTime
        {
            // Fixed at 1/60 of a second, so 60 frames make one second of game time; Unity gives
            // the measured length of the last frame.
            get { return 1 / 60f; }
        }

        public static float time
        {
            get { return (float)now; }
        }
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        internal static bool fire;
        internal static KeyCode? key;
        public static Touch[] touches { get; internal set; } = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static bool GetButtonDown(string buttonName)
        {
            // True only in a frame run with fire, and only for "Fire1"; Unity maps the name
            // through its input settings.
            return fire && buttonName == "Fire1";
        }

        public static bool GetKeyDown(KeyCode k)
        {
            return key == k;
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public enum RuntimePlatform { Android }

    public enum SystemLanguage { English }

    public static class Application
    {
        public static int loadedLevel
        {
            // Always 0 here; Unity gives the index of the scene actually loaded.
            get { return 0; }
        }

        /// <summary>
        /// Android here, and English below, whatever the machine; Unity reports the real platform
        /// and system language.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>
        /// The index is ignored. The flag makes the end of a Frame send OnDestroy, clear the scene
        /// and run the builder again, so the same scene always returns; Unity loads the scene with
        /// that index.
        /// </summary>
        public static void LoadLevel(int index)
        {
            Engine.load = true;
        }

        public static void OpenURL(string url)
        {
            Engine.Write("url", url);
        }

        public static void Quit()
        {
            Engine.Quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Write("log", message);
        }

        public static void LogWarning(object message)
        {
            Engine.Write("log warning:", message);
        }

        public static void LogError(object message)
        {
            Engine.Write("log error:", message);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held in memory only and cleared by Engine.Start; Unity's PlayerPrefs are saved on the
        /// device and last from run to run.
        /// </summary>
        internal static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            // Taken from DEVICE_ID, else a fixed string; Unity gives the device's own identifier.
            get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? "stand-in-device-0001"; }
        }

        public static string deviceModel
        {
            get { return "Stand-in phone"; }
        }

        public static string operatingSystem
        {
            get { return "Android (stand-in)"; }
        }
    }

    public static class Random
    {
        static System.Random rnd = new System.Random();

        public static int seed
        {
            set { rnd = new System.Random(value); }
        }

        public static float Range(float min, float max)
        {
            return min + (float)rnd.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return rnd.Next(min, max);
        }
    }

    // The Android plug-ins (share activity, notification alarm receiver): each call is written out.
    public class AndroidJavaObject
    {
        string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        /// <summary>
        /// Only writes the call out; Unity calls the Java static method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            Engine.Write("android", className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public void SetStatic<T>(string fieldName, T value)
        {
            Engine.Write("android", className + "." + fieldName + " = " + value);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
