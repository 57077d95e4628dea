// Stand-in for the Unity engine, a host program that is not rebuilt here. It holds only the members
// that src/, GlobalManager and the example call, and runs them the way Unity does: messages found by
// reflection, coroutines, Invoke timers and deferred Destroy, all driven by Host.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => Host.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object makes its root be kept here, whereas Unity applies DontDestroyOnLoad
            // only to root objects and logs a warning for children.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, parent);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Host.objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keptOnLoad, pendingDestroy;

        public GameObject(string name)
        {
            this.name = name;
            // Every object starts with a RectTransform here, so casting transform to RectTransform
            // always succeeds; Unity gives a new GameObject a plain Transform.
            components.Add(new RectTransform { gameObject = this });
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the active flag changes, and activating sends Awake; unlike Unity, no OnEnable or
        /// OnDisable message is sent here or anywhere else in the stub.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Host.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour) Host.Wake(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>
        /// The name must match exactly; unlike Unity, a name containing '/' is not read as a path.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag that only decides whether Start and Update run in Host.Frame; changing it
        /// sends no message, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(t => t.target == this && t.method == methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        // No script nests rotations, so the world rotation is the local one.
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        // Finds inactive children too; "A/B" walks down by name.
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Assumes a centred pivot and takes sizeDelta as the whole size, whereas Unity also
        /// derives rect from anchors and pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        Func<bool> ready = () => true;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Runs to the next yield. A nested IEnumerator runs to its end before its caller goes on.
        internal void Step()
        {
            // Only destroying the owner stops the routine here; Unity also stops coroutines when
            // the owner's object is deactivated.
            if (owner == null) done = true;
            if (done || !ready()) return;
            try
            {
                while (stack.Count > 0)
                {
                    if (!stack.Peek().MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    object yielded = stack.Peek().Current;
                    if (yielded is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    int frame = Host.frameCount;
                    double until = Host.clock + ((yielded as WaitForSeconds)?.seconds ?? 0f);
                    ready = yielded switch
                    {
                        WaitForSeconds _ => () => Host.clock >= until - 1e-5,
                        AsyncOperation operation => () => operation.isDone,
                        Coroutine other => () => other.done,
                        _ => () => Host.frameCount > frame,
                    };
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }
    }

    /// <summary>
    /// The host's part of the stand-in: the frame loop and key presses, called by the example and
    /// the tests in place of Unity's player loop.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object target, double time)> doomed = new List<(Object, double)>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static double clock;
        internal static int frameCount;

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>Holds the key down for the next frame only.</summary>
        public static void Press(string key) => pressed.Add(Enum.Parse<KeyCode>(key, true));

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke timers, audio, then destruction.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            frameCount++;
            Input.down.UnionWith(pressed);
            pressed.Clear();
            foreach (MonoBehaviour behaviour in Live())
                if (!behaviour.started && !behaviour.gameObject.pendingDestroy && Running(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in Live())
                if (behaviour.started && Running(behaviour)) Send(behaviour, "Update");
            foreach (Coroutine routine in routines.ToList()) routine.Step();
            routines.RemoveAll(r => r.done);
            foreach (var timer in invokes.Where(t => t.time <= clock + 1e-5).ToList())
            {
                invokes.Remove(timer);
                if (timer.target != null) Send(timer.target, timer.method);
            }
            AudioSource.Advance(deltaTime);
            Microphone.Advance(deltaTime);
            foreach (var entry in doomed.Where(d => d.time <= clock + 1e-5).ToList())
            {
                doomed.Remove(entry);
                DestroyNow(entry.target);
            }
            Input.down.Clear();
        }

        /// <summary>Runs frames of the given length until the given game time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (double end = clock + seconds - 1e-5; clock < end;) Frame(deltaTime);
        }

        /// <summary>Destroys every object and forgets all timers: a fresh start for the next run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            pressed.Clear();
            Input.down.Clear();
            UI.Selectable.selected = null;
            quitRequested = false;
        }

        static IEnumerable<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Running(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken) return;
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList()) Wake(behaviour);
            foreach (Transform child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        // Calls a parameterless method by name, private or not, as Unity sends its messages.
        internal static void Send(MonoBehaviour target, string method)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, method)] = info;
            }
            try
            {
                info?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (target is GameObject go && delay <= 0f) go.pendingDestroy = true;
            doomed.Add((target, clock + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is Component component && !(component is Transform))
            {
                Kill(component);
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (Component part in go.components) Kill(part);
            go.transform.parent?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Kill(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken) Send(behaviour, "OnDestroy");
            component.destroyed = true;
        }

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList()) DestroyNow(go);
        }

        // Copies the object tree with its components. References inside the tree point to the copy,
        // and UnityEvents start with no listeners.
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                // Copies every instance field, private ones included, whereas Unity copies only
                // serialized fields and resets the rest.
                for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(from);
                        if (value is Object reference && map.TryGetValue(reference, out Object mapped)) value = mapped;
                        else if (value is Events.UnityEventBase) value = Activator.CreateInstance(value.GetType());
                        field.SetValue(pair.Value, value);
                    }
            }
            copy.transform.SetParent(parent);
            AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { active = source.active };
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
            to.anchoredPosition = from.anchoredPosition;
            to.sizeDelta = from.sizeDelta;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            map[source] = copy;
            map[from] = to;
            foreach (Component component in source.components.Skip(1))
            {
                Component added = (Component)Activator.CreateInstance(component.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                map[component] = added;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParent(to);
            return copy;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Host.clock;
    }

    public enum KeyCode { None, Return, KeypadEnter, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// An unknown name gives false here, whereas Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) => down.Any(k => k.ToString().Equals(name, StringComparison.OrdinalIgnoreCase));
    }
}
