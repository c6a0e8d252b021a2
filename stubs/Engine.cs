// Plain stand-in for the Unity engine's frame loop and its SceneManager. There are no scene files:
// the host registers a method that builds each scene's objects, and the loop calls Awake, Start and
// Update on each MonoBehaviour of the current scene.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool running;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static string next;

        /// <summary>Drops the current scene's objects and builds the named scene.</summary>
        public static void Load(string scene)
        {
            objects.Clear();
            next = null;
            running = true;
            Scenes[scene]();
        }

        /// <summary>One frame: Awake on each new component, then Start, then Update on each.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
                Call(behaviour, "Update");
            Input.down.Clear();
            if (next != null)
                Load(next);
        }

        /// <summary>Runs frames from the first scene until Application.Quit(); Esc at the console is KeyCode.Escape.</summary>
        public static void Run(string scene)
        {
            Load(scene);
            Stopwatch clock = Stopwatch.StartNew();
            while (running)
            {
                while (!Console.IsInputRedirected && Console.KeyAvailable)
                    if (Console.ReadKey(true).Key == ConsoleKey.Escape)
                        Input.Press(KeyCode.Escape);
                // As in the engine, one frame's deltaTime is at most a third of a second.
                float deltaTime = Math.Min((float)clock.Elapsed.TotalSeconds, 1 / 3f);
                clock.Restart();
                Step(deltaTime);
                Thread.Sleep(16);
            }
        }

        /// <summary>An exception in a script is written to the console and the loop goes on.</summary>
        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The named scene replaces the current one at the end of this frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.next = sceneName;
        }
    }
}
