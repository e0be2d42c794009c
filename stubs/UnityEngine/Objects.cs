// Stand-in for the game engine's object model (UnityEngine): game objects holding components,
// behaviours receiving the engine's messages by name, and Instantiate. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null);
        }

        /// <summary>
        /// Copies a game object with its components; the copy stands at the given position with
        /// the original's scale.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
            copy.transform.position = position;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.Add(clone);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step())
                EngineLoop.coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Calls the engine message of that name, private or public, where the behaviour has one.
        /// </summary>
        internal void Send(string message, params object[] arguments)
        {
            var method = GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : arguments);
        }
    }

    /// <summary>
    /// A started coroutine; a WaitForSeconds holds it until that much game time has passed.
    /// </summary>
    public class Coroutine
    {
        private readonly IEnumerator _routine;
        private float _resumeAt;

        internal Coroutine(IEnumerator routine)
        {
            _routine = routine;
        }

        /// <summary>
        /// Runs the coroutine on where it is due; false once it has ended.
        /// </summary>
        internal bool Step()
        {
            if (Time.time < _resumeAt)
                return true;
            if (!_routine.MoveNext())
                return false;
            if (_routine.Current is WaitForSeconds wait)
                _resumeAt = Time.time + wait.seconds;
            return true;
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

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Add(new Transform());
            EngineLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Adds the component and sends it Awake at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }
    }

    /// <summary>
    /// Position and scale; a child keeps its offset from its parent's position.
    /// </summary>
    public class Transform : Component
    {
        private Vector3 _localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? _localPosition : parent.position + _localPosition; }
            set { _localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            var worldPosition = position;
            parent = newParent;
            position = worldPosition;
        }

        public void Translate(float x, float y, float z)
        {
            position += new Vector3(x, y, z);
        }
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    /// <summary>
    /// Keeps the parameters that scripts set; a trigger reads as true once set.
    /// </summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        public bool GetBool(string name)
        {
            return _parameters.TryGetValue(name, out var value) && value;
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
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}
