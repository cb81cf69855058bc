// Stand-in for the Unity engine: the player loop (messages, coroutines, scene loading), time, input and
// the small static services the scripts call. A plain replacement, driven a frame at a time by example/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only: the engine's player loop. Frame runs one frame: a pending scene load, then every
    /// pending Start, then Update on each active started component, then the coroutines.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;
        internal static int pendingScene = -1;

        /// <summary>
        /// Cleared by Application.Quit.
        /// </summary>
        public static bool running { get; internal set; } = true;

        public static int runningCoroutines => routines.Count;

        class Routine
        {
            public IEnumerator body;
            public int frame;
            public float resumeAt;
        }

        public static void Frame(float deltaTime)
        {
            if (pendingScene >= 0)
            {
                LoadPendingScene();
            }
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();

            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (MonoBehaviour b in ActiveBehaviours())
                {
                    Awaken(b);
                    if (!b.started)
                    {
                        b.started = true;
                        startedAny = true;
                        Send(b, "Start");
                    }
                }
            }
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Send(b, "Update");
                }
            }
            // Coroutines here belong to no object. Unity stops a coroutine when its
            // MonoBehaviour's object is destroyed or deactivated; this stub keeps stepping it
            // until it ends or a scene load clears the list.
            foreach (Routine r in routines.ToArray())
            {
                if (r.frame < frameCount && Time.time >= r.resumeAt)
                {
                    Step(r);
                }
            }
        }

        static void LoadPendingScene()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            objects.Clear();
            routines.Clear();
            int index = pendingScene;
            pendingScene = -1;
            SceneManagement.SceneManager.scenesInBuild[index]();
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        /// <summary>
        /// Calls the message found first on the component's type and then up its base classes.
        /// </summary>
        static void Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void StartCoroutine(IEnumerator body)
        {
            var routine = new Routine { body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            bool more;
            try
            {
                more = routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frameCount;
            // Only WaitForSeconds delays here; any other yielded value resumes in the next frame.
            // That includes a nested IEnumerator, which this stub never runs, whereas Unity runs
            // it and waits for it to finish.
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Backspace, Return, Escape, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Stand-in only: presses key, so GetKeyDown is true for it in the next frame.
        /// </summary>
        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // This stub's Quit only clears Engine.running, which the caller must check. Unity's
            // Quit shuts the player down and is ignored in the editor.
            Engine.running = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Stand-in only: the build settings' scene list; scene i is built by calling scenesInBuild[i].
        /// </summary>
        public static readonly List<System.Action> scenesInBuild = new List<System.Action>();

        /// <summary>
        /// The load happens at the start of the next frame, destroying the running scene's objects.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pendingScene = sceneBuildIndex;
        }
    }
}
