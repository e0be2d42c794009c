// Stand-in for the game engine's scene loading (UnityEngine.SceneManagement), its editor drawing
// (UnityEditor) and its frame loop. The host builds the scene and calls EngineLoop.Step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>
    /// Loading a scene makes it the active one and tells the host, which builds it.
    /// </summary>
    public static class SceneManager
    {
        private static Scene _active;
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return _active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            _active = new Scene { buildIndex = sceneBuildIndex };
            sceneLoaded?.Invoke(_active);
        }
    }
}

namespace UnityEditor
{
    /// <summary>
    /// Keeps the last polyline drawn instead of drawing it.
    /// </summary>
    public static class Handles
    {
        public static Vector3[] lastPolyLine { get; private set; }

        public static void DrawPolyLine(params Vector3[] points)
        {
            lastPolyLine = points.ToArray();
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// The frame loop: Start before a behaviour's first Update, physics, Update, coroutines, then
    /// OnDrawGizmos as the editor's scene view would.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static IEnumerable<Collider2D> Colliders()
        {
            return objects.SelectMany(o => o.components.OfType<Collider2D>()).ToList();
        }

        internal static void Send(GameObject target, string message, params object[] arguments)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
                behaviour.Send(message, arguments);
        }

        /// <summary>
        /// Empties the scene and clears time and keys.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            Input.Reset();
            Time.time = 0;
            Time.deltaTime = 0;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            var colliders = Colliders();
            foreach (var body in objects.ToList().SelectMany(o => o.components.OfType<Rigidbody2D>()))
                body.Simulate(deltaTime, colliders);
            foreach (var behaviour in behaviours)
                behaviour.Send("Update");
            foreach (var coroutine in coroutines.ToList().Where(c => !c.Step()))
                coroutines.Remove(coroutine);
            foreach (var behaviour in behaviours)
                behaviour.Send("OnDrawGizmos");
            Input.EndFrame();
        }
    }
}
