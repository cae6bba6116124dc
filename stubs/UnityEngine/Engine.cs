// Stand-in for the Unity engine's player loop (not rebuilt): frames, coroutines, scene loads, time,
// the application, the log and stored preferences. The host registers a layout for each scene name
// and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Layouts = new Dictionary<string, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> Doomed = new List<Object>();
        internal static string nextScene;
        internal static double clock;
        internal static int frame;
        static bool laying;

        public static string Scene { get; private set; }
        public static bool Quitting { get; internal set; }

        /// <summary>
        /// Runs one frame: Start and Update, coroutines and invokes, bodies, then pending destroys and
        /// scene loads. Time.timeScale, as the scripts leave it, scales the time that waits and bodies see.
        /// </summary>
        public static void Frame(float seconds)
        {
            frame++;
            var behaviours = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.enabled && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour.enabled && behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Call("Update");
                }
            }
            var delta = seconds * Time.timeScale;
            clock += delta;
            foreach (var coroutine in Coroutines.ToList())
            {
                if (Coroutines.Contains(coroutine) && !coroutine.Tick())
                {
                    Coroutines.Remove(coroutine);
                }
            }
            foreach (var body in Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
            {
                if (!body.isKinematic && body.constraints != RigidbodyConstraints.FreezeAll)
                {
                    body.transform.position += body.velocity * delta;
                }
            }
            foreach (var doomed in Doomed.ToList())
            {
                Kill(doomed);
            }
            Doomed.Clear();
            if (nextScene != null)
            {
                Load();
            }
        }

        /// <summary>
        /// Every object goes but those kept by DontDestroyOnLoad; the scene's layout is laid out and woken.
        /// </summary>
        static void Load()
        {
            Scene = nextScene;
            nextScene = null;
            foreach (var root in Objects.Where(o => o.transform.parent == null && !o.kept).ToList())
            {
                Kill(root);
            }
            laying = true;
            Layouts[Scene]();
            laying = false;
            foreach (var root in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Wake(root);
            }
        }

        static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)target;
            for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
            {
                Kill(gameObject.transform.GetChild(i).gameObject);
            }
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.transform.parent = null;
            Objects.Remove(gameObject);
        }

        /// <summary>
        /// Awake, once, on each behaviour (disabled ones too) of an active object and its active children.
        /// </summary>
        internal static void Wake(GameObject gameObject)
        {
            if (laying || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            var transform = gameObject.transform;
            foreach (var child in Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToList())
            {
                Wake(child.gameObject);
            }
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        double resumeAt;
        int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Step()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeFrame = Engine.frame + 1;
            resumeAt = routine.Current is WaitForSeconds wait ? Engine.clock + wait.seconds : 0;
            return true;
        }

        /// <summary>
        /// Goes on when its wait is over; ends with its object.
        /// </summary>
        internal bool Tick()
        {
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                return false;
            }
            return Engine.frame < resumeFrame || Engine.clock < resumeAt - 1e-4 || Step();
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
    }

    public static class Application
    {
        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static void Quit()
        {
            Engine.Quitting = true;
        }

        /// <summary>
        /// No browser or store app is here: the address is written out.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Kept in memory for the run; a key never set gives 0 and "".
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out var value) && value is int number ? number : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key)
        {
            return values.TryGetValue(key, out var value) && value is string text ? text : "";
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is loaded at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.nextScene = sceneName;
        }
    }
}
