// Stand-in for the Unity engine, which is not rebuilt here: only the members that src/ calls, plus the
// host's part in EngineHost (Awake on AddComponent, frames with Start, Update and coroutines, gizmos).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a null check here. Unity's operator also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object target) { return (object)target != null; }

        public static Object FindObjectOfType(Type type) { return EngineHost.sComponents.FirstOrDefault(type.IsInstanceOfType); }

        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        List<Component> mComponents = new List<Component>();
        bool mActive = true;

        public Transform transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            mComponents.Add(component);
            EngineHost.sComponents.Add(component);
            if (mActive)
                EngineHost.Awake(component);
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return mComponents.OfType<T>().ToArray(); }

        // As in Unity, components added to an inactive object wake when it is activated.
        public void SetActive(bool value)
        {
            // Unlike Unity, setting false here only holds back later Awake calls. Awoken
            // behaviours on the object still get Update and coroutine steps.
            mActive = value;
            if (value)
                mComponents.ToList().ForEach(EngineHost.Awake);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Collider : Component { }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class MonoBehaviour : Component
    {
        internal bool mAwoken, mStarted;
        internal List<KeyValuePair<string, IEnumerator>> mCoroutines = new List<KeyValuePair<string, IEnumerator>>();

        public void StartCoroutine(IEnumerator routine) { RunCoroutine(null, routine); }

        public void StartCoroutine(string methodName)
        {
            RunCoroutine(methodName, (IEnumerator)EngineHost.Find(GetType(), methodName).Invoke(this, null));
        }

        public void StopCoroutine(string methodName) { mCoroutines.RemoveAll(c => c.Key == methodName); }

        // Runs to the first yield at once; the rest runs a step a frame.
        void RunCoroutine(string methodName, IEnumerator routine)
        {
            if (routine.MoveNext())
                mCoroutines.Add(new KeyValuePair<string, IEnumerator>(methodName, routine));
        }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>
    /// The host's part, which Unity's player loop does: frames for every awoken MonoBehaviour, and gizmos.
    /// </summary>
    public static class EngineHost
    {
        internal static List<Component> sComponents = new List<Component>();

        internal static void Awake(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour.mAwoken)
                return;
            behaviour.mAwoken = true;
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// Start once before the first Update, Update, then one step of each running coroutine. Returns
        /// whether any coroutine still runs.
        /// </summary>
        public static bool RunFrame()
        {
            var behaviours = Behaviours();
            foreach (var behaviour in behaviours.Where(b => !b.mStarted))
            {
                behaviour.mStarted = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
                Call(behaviour, "Update");
            foreach (var behaviour in behaviours)
                foreach (var coroutine in behaviour.mCoroutines.ToArray())
                    if (behaviour.mCoroutines.Contains(coroutine) && !coroutine.Value.MoveNext())
                        behaviour.mCoroutines.Remove(coroutine);
            return behaviours.Any(b => b.mCoroutines.Count > 0);
        }

        public static void DrawGizmos()
        {
            foreach (var behaviour in Behaviours())
                Call(behaviour, "OnDrawGizmos");
        }

        static MonoBehaviour[] Behaviours() { return sComponents.OfType<MonoBehaviour>().Where(b => b.mAwoken).ToArray(); }

        // Unity calls these methods even when private, and those of base classes too.
        internal static MethodInfo Find(Type type, string methodName)
        {
            for (; type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }

        static void Call(MonoBehaviour behaviour, string methodName)
        {
            var method = Find(behaviour.GetType(), methodName);
            if (method != null)
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    public record struct Color(float r, float g, float b, float a);

    public class AnimationClip : Object
    {
        /// <summary>
        /// A settable field here; in Unity length is read-only.
        /// </summary>
        public float length;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed here, so each frame advances event clips by 0.1 seconds. Unity measures each
        /// frame.
        /// </summary>
        public static float deltaTime = 0.1f;
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// Logs a line instead of drawing.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { Debug.Log("Gizmo sphere " + color + " at " + center + " radius " + radius); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only; Unity stores the values across runs.
        /// </summary>
        static Dictionary<string, string> sValues = new Dictionary<string, string>();

        public static string GetString(string key) { return sValues.TryGetValue(key, out var value) ? value : ""; }

        public static void SetString(string key, string value) { sValues[key] = value; }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();

        public static int Range(int min, int max) { return sRandom.Next(min, max); }
    }

    public class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName) { }
    }
}
