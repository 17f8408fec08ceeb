// Stand-in for the Unity engine: the player loop, scenes, game clock, input and application. Engine is the
// stand-in-only entry through which the example and the tests do the host's part: register scenes, load the first,
// step frames, release a touch, press a key, pause and resume the app.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float until;
            public int frame;
        }

        public const float FrameTime = 1 / 30f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static int frame;
        internal static string pendingScene;

        public static string scene { get; private set; }
        public static bool running { get; internal set; }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Clears everything a former run left (objects, coroutines, clock, PlayerPrefs, leaderboard), loads
        /// the scene.</summary>
        public static void Start(string firstScene)
        {
            foreach (GameObject root in roots.ToArray())
            {
                root.Remove();
            }

            routines.Clear();
            PlayerPrefs.DeleteAll();
            Social.scores.Clear();
            Time.time = 0;
            running = true;
            Load(firstScene);
        }

        /// <summary>
        /// Each frame here advances the clock by exactly FrameTime and runs only Start, Update and
        /// coroutines; Unity's frame times vary, and it also runs FixedUpdate, LateUpdate and
        /// rendering.
        /// </summary>
        public static void Frame()
        {
            if (!running)
            {
                return;
            }

            frame++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;

            MonoBehaviour[] scripts = StartScripts();
            foreach (MonoBehaviour script in scripts)
            {
                if (script && script.gameObject.activeInHierarchy)
                {
                    Call(script, "Update");
                }
            }

            foreach (Routine routine in routines.ToArray())
            {
                if (routine.frame < frame && routine.until <= Time.time)
                {
                    routines.Remove(routine);
                    Resume(routine);
                }
            }

            Input.keyDown = null;
            Input.mouseUp = false;

            if (pendingScene != null)
            {
                Load(pendingScene);
            }
        }

        /// <summary>Start runs once before a script's first Update; a scene's scripts start as soon as it is loaded.</summary>
        private static MonoBehaviour[] StartScripts()
        {
            MonoBehaviour[] scripts = Active<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour script in scripts)
            {
                if (script && !script.started)
                {
                    script.started = true;
                    Call(script, "Start");
                }
            }

            return scripts;
        }

        public static void Wait(float seconds)
        {
            for (int i = Mathf.FloorToInt(seconds / FrameTime + 0.5f); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>A touch released at the screen pixel (origin bottom-left), then one frame.</summary>
        public static void Tap(float x, float y)
        {
            Input.mouseUp = true;
            Input.mousePosition = new Vector3(x, y, 0);
            Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.keyDown = key;
            Frame();
        }

        /// <summary>The app loses (true) or regains (false) focus.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour script in Active<MonoBehaviour>().ToArray())
            {
                Call(script, "OnApplicationPause", paused);
            }
        }

        internal static IEnumerable<T> Active<T>()
        {
            return roots.ToArray().SelectMany(root => root.Tree(true)).SelectMany(obj => obj.components.OfType<T>());
        }

        /// <summary>Calls a method of any access by name, as Unity's messages do; false when the script has none.</summary>
        internal static bool Call(Component target, string method, object arg = null)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null)
            {
                return false;
            }

            try
            {
                info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }

            return true;
        }

        internal static void Resume(Routine routine)
        {
            try
            {
                if (!routine.owner || !routine.body.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }

            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            routine.until = Time.time + (wait == null ? 0 : wait.seconds - FrameTime / 2);
            routine.frame = frame;
            routines.Add(routine);
        }

        private static void Load(string name)
        {
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.persistent)
                {
                    root.Remove();
                }
            }

            scene = name;
            int first = roots.Count;
            scenes[name]();
            foreach (GameObject root in roots.GetRange(first, roots.Count - first))
            {
                root.Awake();
            }

            StartScripts();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// Only Escape exists here, unlike Unity's KeyCode, which lists every key.
    /// </summary>
    public enum KeyCode { Escape }

    public static class Input
    {
        internal static KeyCode? keyDown;
        internal static bool mouseUp;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return keyDown == key;
        }

        public static bool GetMouseButtonUp(int button)
        {
            // Only the left button (0) is simulated here, while Unity also reports buttons 1 and
            // 2.
            return button == 0 && mouseUp;
        }
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        /// <summary>The stand-in plays the Android build.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void Quit()
        {
            // Here quitting only clears running, so frames stop and the example's loop ends; Unity
            // closes the player, and ignores the call in the editor.
            Engine.running = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here, while in Unity they are read-only and report the real
        /// screen.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}
