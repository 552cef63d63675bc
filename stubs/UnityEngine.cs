/*
 * Stand-in for the Unity engine's object model and player loop (UnityEngine.CoreModule), which
 * the game process provides. It keeps one scene of GameObjects, runs Awake when a component is
 * added to a scene object, and PlayerLoop.Frame runs one fixed-step frame: Start once, then
 * Update on every live behaviour, then the coroutines that are due. Exceptions are logged and the
 * loop goes on, as in Unity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool Alive => !destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        /// <summary>
        /// Unlike Unity, this stub copies only a GameObject and throws for any other Object. It
        /// ignores the rotation, leaves out child objects and copies each component member by
        /// member. Unity clones the whole hierarchy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!(original is GameObject source) || source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.position = position;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copy.Attach(component.Copy());
            }
            foreach (Component component in copy.components.ToList()) PlayerLoop.Call(component, "Awake");
            return copy as T;
        }

        /// <summary>
        /// Destruction takes effect at once here, so the object compares equal to null immediately.
        /// Unity defers the actual destroy to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToList()) Destroy(child.gameObject);
                GameObject.scene.Remove(gameObject);
            }
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject in the scene, in creation order; prefabs are not in it.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private readonly bool inScene;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            Attach(new Transform());
            if (inScene) scene.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform replacement)
            {
                // As in Unity, a RectTransform takes the place of the plain Transform.
                Transform old = transform;
                replacement.position = old.position;
                replacement.parent = old.parent;
                old.parent = null;
                foreach (Transform child in old.children.ToList()) child.parent = replacement;
                components[0] = replacement;
                replacement.gameObject = this;
            }
            else Attach(component);
            if (inScene) PlayerLoop.Call(component, "Awake");
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        /// <summary>Calls the method of that name on every component that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method name that no component has is skipped silently here. By default, Unity's
            // SendMessage logs an error when there is no receiver.
            foreach (Component component in components.ToList()) PlayerLoop.Call(component, methodName, value);
        }

        /// <summary>
        /// Finds an active object by name or by a path "a/b/c"; a leading "/" takes root objects only.
        /// </summary>
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject candidate in scene)
            {
                if (candidate.name != parts[0] || !candidate.activeSelf || (rootOnly && candidate.transform.parent != null)) continue;
                Transform found = candidate.transform;
                for (int i = 1; i < parts.Length && found != null; i++)
                {
                    found = found.children.FirstOrDefault(c => c.gameObject.name == parts[i] && c.gameObject.activeSelf);
                }
                if (found != null) return found.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool Alive => !destroyed && gameObject != null;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            copy.destroyed = false;
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// In this stub, position and localPosition are separate fields, and moving a parent does
        /// not move its children. In Unity, both values follow from the hierarchy.
        /// </summary>
        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int lastFrame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = PlayerLoop.Step;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine($"[Error  : Unity] {message}");

        public static void LogException(Exception exception) => LogError($"{exception.GetType().Name}: {exception.Message}");
    }

    public static class Random
    {
        private static readonly System.Random source = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? source.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>
    /// The fixed-step frame loop that the host (here the example program) drives.
    /// </summary>
    public static class PlayerLoop
    {
        public const float Step = 0.02f;
        private static int frame;
        private static double now;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void Frame()
        {
            frame++;
            now = frame * (double)Step;
            // realtimeSinceStartup follows the simulated game time in this stub, unlike Unity's
            // wall-clock value.
            Time.time = Time.realtimeSinceStartup = (float)now;
            Time.deltaTime = Step;
            List<MonoBehaviour> live = Object.FindObjectsOfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b)) Call(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                // Only a destroyed owner ends its coroutines here. Unity also stops them when the
                // owner's GameObject is deactivated.
                if (!coroutine.owner) coroutines.Remove(coroutine);
                else if (coroutines.Contains(coroutine) && coroutine.lastFrame < frame && now + 1e-6 >= coroutine.resumeAt) Resume(coroutine);
            }
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            double end = now + seconds - Step / 2;
            while (now < end) Frame();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(c => ReferenceEquals(c.owner, owner));

        private static void Resume(Coroutine coroutine)
        {
            coroutine.lastFrame = frame;
            bool running;
            try
            {
                running = coroutine.routine.MoveNext();
            }
            catch (Exception error)
            {
                Debug.LogException(error);
                running = false;
            }
            if (!running) coroutines.Remove(coroutine);
            else coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? now + wait.seconds : now;
        }

        /// <summary>Calls a method by name, private ones and those of base classes too.</summary>
        internal static void Call(Component target, string methodName, params object[] args)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
                if (method == null) continue;
                try
                {
                    method.Invoke(target, args);
                }
                catch (TargetInvocationException error)
                {
                    Debug.LogException(error.InnerException);
                }
                return;
            }
        }
    }
}
