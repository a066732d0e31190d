// Stand-in for the game engine's object model (UnityEngine): objects, components, behaviours and the
// frame driver that plays the engine's loop. Not the engine itself: no rendering, physics or assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        internal virtual bool IsAlive { get { return true; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.IsAlive, bNull = ReferenceEquals(b, null) || !b.IsAlive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return ReferenceEquals(this, o); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        /// <summary>
        /// Destruction happens at once here, with OnDestroy called inside this call, unlike Unity,
        /// which delays it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var component = obj as Component;
            if (component != null)
            {
                component.gameObject.RemoveComponent(component);
            }
            else if (obj is GameObject)
            {
                ((GameObject)obj).DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                go.KeptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects.Where(x => x.activeInHierarchy)
                .SelectMany(x => x.Components).OfType<T>().FirstOrDefault();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>Clones a GameObject (or a component's object) with its children; fields are copied as they are.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is Component ? ((Component)(Object)original).gameObject : (GameObject)(Object)original;
            // The clone keeps the original's name, unlike Unity, which adds "(Clone)"; references
            // to objects inside the copied hierarchy still point at the originals, where Unity
            // points them at the copies.
            var clone = source.Clone(parent);
            if (original is Component)
            {
                return (T)(Object)clone.Components.First(c => c.GetType() == original.GetType());
            }
            return (T)(Object)clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        internal override bool IsAlive { get { return gameObject != null && gameObject.IsAlive && gameObject.Components.Contains(this); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls no OnEnable or OnDisable here, unlike Unity; here it only decides
        /// whether Start and Update run.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    /// <summary>The engine calls its private Awake, Start, Update and OnDestroy, found by reflection.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        internal void Call(string method)
        {
            for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(this, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeptOnLoad;
        internal bool IsAsset;
        internal bool Destroyed;
        internal event Action Destroying;
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            transform = new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            Engine.Objects.Add(this);
        }

        internal override bool IsAlive { get { return !Destroyed; } }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !IsAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Activation calls no OnEnable or OnDisable here, unlike Unity; it only wakes behaviours
        /// that have not woken yet.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy)
            {
                Engine.Awake(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            AttachComponent(component);
            return component;
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            AttachComponent(component);
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.gameObject = this;
            component.name = name;
            Components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour)
            {
                Engine.Awake((MonoBehaviour)component);
            }
        }

        internal void RemoveComponent(Component component)
        {
            // A component's OnDestroy runs here even if its Awake never ran, unlike Unity, which
            // calls OnDestroy only on objects that were once active.
            if (component is MonoBehaviour && Components.Contains(component))
            {
                ((MonoBehaviour)component).Call("OnDestroy");
            }
            Components.Remove(component);
        }

        public T GetComponent<T>() { return Components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset)
            {
                return;
            }
            found.AddRange(Components.OfType<T>());
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws for it.
            return Engine.Objects.FirstOrDefault(x => x.tag == tag && x.activeInHierarchy);
        }

        internal void DestroyNow()
        {
            if (Destroyed)
            {
                return;
            }
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var behaviour in Components.OfType<MonoBehaviour>().Where(b => b.Awoken).ToList())
            {
                behaviour.Call("OnDestroy");
            }
            Destroying?.Invoke();
            Destroyed = true;
            transform.SetParent(null);
            Engine.Objects.Remove(this);
        }

        internal GameObject Clone(Transform parent)
        {
            // Held until its components and children are copied, then woken as one.
            var copy = new GameObject(name) { tag = tag, active = active, Holding = true };
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.SetParent(parent);
            foreach (var c in Components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.Name != nameof(MonoBehaviour.Awoken) && f.Name != nameof(MonoBehaviour.Started))
                        {
                            f.SetValue(cc, f.GetValue(c));
                        }
                    }
                }
                cc.gameObject = copy;
                cc.name = name;
                copy.Components.Add(cc);
            }
            foreach (var child in transform.Children.ToList())
            {
                child.gameObject.Clone(copy.transform);
            }
            copy.Holding = false;
            if (parent == null || copy.activeInHierarchy)
            {
                Engine.Awake(copy);
            }
            return copy;
        }

        internal bool Holding;
    }

    /// <summary>The frame driver: it plays the engine's loop in fixed frames of 1/60 s, so nothing sleeps.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();

        private static readonly List<Action> frameObservers = new List<Action>();

        /// <summary>Adds a per-frame observer; disposing the result removes it.</summary>
        public static IDisposable OnFrame(Action observer)
        {
            frameObservers.Add(observer);
            return System.Reactive.Disposables.Disposable.Create(() => frameObservers.Remove(observer));
        }

        public static IEnumerable<GameObject> AllObjects { get { return Objects.ToList(); } }

        /// <summary>Destroys every object and clears time, scenes, resources and records.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToList())
            {
                go.DestroyNow();
            }
            Objects.Clear();
            frameObservers.Clear();
            Time.frameCount = 0;
            SceneManagement.SceneManager.Clear();
            Resources.Clear();
            Application.OpenedUrls.Clear();
            Gizmos.Drawn.Clear();
        }

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                // New objects start at the time their scene came up, then the frame's time passes.
                foreach (var b in Live().Where(b => !b.Started).ToList())
                {
                    if (IsRunning(b))
                    {
                        b.Started = true;
                        b.Call("Start");
                    }
                }
                Time.frameCount++;
                foreach (var b in Live().Where(b => b.Started).ToList())
                {
                    if (IsRunning(b))
                    {
                        b.Call("Update");
                    }
                }
                foreach (var observer in frameObservers.ToList())
                {
                    if (frameObservers.Contains(observer))
                    {
                        observer();
                    }
                }
            }
        }

        /// <summary>Steps frames until that much engine time has passed.</summary>
        public static void Advance(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 0.001));
        }

        /// <summary>What the editor does: OnDrawGizmos on every behaviour, OnDrawGizmosSelected on the selected object's.</summary>
        public static void DrawGizmos(GameObject selected)
        {
            foreach (var b in Live().ToList())
            {
                b.Call("OnDrawGizmos");
                if (b.gameObject == selected)
                {
                    b.Call("OnDrawGizmosSelected");
                }
            }
        }

        internal static void Awake(GameObject go)
        {
            if (go.Holding || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var b in go.Components.OfType<MonoBehaviour>().ToList())
            {
                Awake(b);
            }
            foreach (var child in go.transform.Children.ToList())
            {
                Awake(child.gameObject);
            }
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (!b.Awoken && !b.gameObject.Holding)
            {
                b.Awoken = true;
                b.Call("Awake");
            }
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return Objects.ToList().SelectMany(x => x.Components.OfType<MonoBehaviour>());
        }

        private static bool IsRunning(MonoBehaviour b)
        {
            return b.IsAlive && b.enabled && b.Awoken && b.gameObject.activeInHierarchy;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Marks a field that the scene sets; the host fills these when it builds a scene.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
