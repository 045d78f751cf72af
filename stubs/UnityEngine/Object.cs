// Stand-in for the Unity engine's object model: objects, game objects, components, transforms,
// and the messages (Awake, OnEnable, Start, FixedUpdate, OnDisable, OnDestroy) the engine sends.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0 }

    public class Object
    {
        private string objectName;
        internal volatile bool destroyed;
        public HideFlags hideFlags;

        public virtual string name
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Only the name is returned; Unity adds the type in parentheses after it.
            return this.name;
        }

        // A plain copy of this object; assets with state of their own copy it here.
        internal virtual Object CloneObject()
        {
            Object copy = (Object)this.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Engine.Instantiate(original, null, false);
            Transform t = Engine.TransformOf(copy);
            if (t)
            {
                t.position = position;
                t.rotation = rotation;
            }
            Engine.Activate(Engine.GameObjectOf(copy));
            return copy;
        }

        // The live components of a type in the scene.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only live behaviours are found: transforms, renderers and other plain components are
            // never returned, nor GameObjects, unlike in Unity.
            return Engine.Live().OfType<T>().ToArray();
        }

        // Deferred to the end of the step; safe to call from any thread.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.pendingDestroys.Enqueue(obj);
            }
        }

        public static void Destroy(Object obj, float t)
        {
            // The delay is ignored: the object goes at the end of the current step, not after t
            // seconds as in Unity.
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            // The instance is made with new, so no Awake or OnEnable is sent; Unity sends both
            // when it creates a ScriptableObject.
            return new T();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return this.go; } }
        public Transform transform { get { return this.go ? this.go.transform : null; } }

        public override string name
        {
            get { return this.go != null ? this.go.name : base.name; }
            set { if (this.go != null) this.go.name = value; }
        }

        public T GetComponent<T>() { return this.go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return this.go.GetComponent(type); }
        public T[] GetComponents<T>() { return this.go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return this.go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return this.go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return this.go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        internal bool live;

        public bool enabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled == value)
                {
                    return;
                }
                this.isEnabled = value;
                if (value)
                {
                    Engine.Activate(this.go);
                }
                else if (this.live)
                {
                    Engine.Disable(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Calls the named method after the given seconds of game time, on the engine's step; a
        // destroyed behaviour's calls are dropped.
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.fixedTime + time));
        }
    }

    public sealed class GameObject : Object
    {
        internal Component[] components = new Component[0];
        private bool active = true;
        // Set on the root of anything loaded or cloned as a prefab: such objects get no messages.
        internal bool isPrefab;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            this.transform = new Transform();
            this.Attach(this.transform);
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            lock (this)
            {
                this.components = this.components.Concat(new[] { c }).ToArray();
            }
            if (c is Transform t)
            {
                this.transform = t;
            }
        }

        internal void Detach(Component c)
        {
            lock (this)
            {
                this.components = this.components.Where(x => !ReferenceEquals(x, c)).ToArray();
            }
        }

        internal void SetActiveQuietly(bool value)
        {
            this.active = value;
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return this.active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = this.transform.parent;
                return this.active && (!parent || parent.gameObject.activeInHierarchy);
            }
        }

        // In the scene: not under a prefab root.
        internal bool inScene
        {
            get
            {
                Transform parent = this.transform.parent;
                return parent ? parent.gameObject.inScene : !this.isPrefab;
            }
        }

        public void SetActive(bool value)
        {
            if (this.active == value)
            {
                return;
            }
            this.active = value;
            if (value)
            {
                Engine.Activate(this);
            }
            else
            {
                Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            this.Attach(c);
            if (c is Behaviour b)
            {
                Engine.Activate(this, b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in this.components)
            {
                if (c is T found && c)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return this.components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        }

        public T[] GetComponents<T>()
        {
            return this.components.Where(c => c).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return this.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.Hierarchy(this))
            {
                if (includeInactive || g.activeInHierarchy)
                {
                    found.AddRange(g.GetComponents<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentLink;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return this.parentLink; }
            set { this.SetParent(value); }
        }

        public void SetParent(Transform value)
        {
            if (this.parentLink)
            {
                this.parentLink.children.Remove(this);
            }
            // The local position, rotation and scale are kept, so the world position moves with
            // the new parent; Unity's parent setter and SetParent(value) keep the world position
            // instead.
            this.parentLink = value;
            if (value)
            {
                value.children.Add(this);
                Engine.Activate(this.gameObject);
            }
        }

        internal void ResetLinks()
        {
            this.parentLink = null;
            this.children = new List<Transform>();
        }

        // Finds a direct child by name, or a path of names split by '/'.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c && c.gameObject.name == part);
                if (!current)
                {
                    return null;
                }
            }
            return current;
        }

        public Vector3 lossyScale
        {
            get { return this.parentLink ? Vector3.Scale(this.parentLink.lossyScale, this.localScale) : this.localScale; }
        }

        public Quaternion rotation
        {
            get { return this.parentLink ? this.parentLink.rotation * this.localRotation : this.localRotation; }
            set { this.localRotation = this.parentLink ? Quaternion.Inverse(this.parentLink.rotation) * value : value; }
        }

        public Vector3 position
        {
            get { return this.parentLink ? this.parentLink.TransformPoint(this.localPosition) : this.localPosition; }
            set { this.localPosition = this.parentLink ? this.parentLink.InverseTransformPoint(value) : value; }
        }

        public Vector3 forward
        {
            get { return this.rotation * Vector3.forward; }
            set { this.rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return this.position + this.rotation * Vector3.Scale(this.lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = this.lossyScale;
            Vector3 local = Quaternion.Inverse(this.rotation) * (p - this.position);
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        public IEnumerator GetEnumerator()
        {
            return this.children.ToList().GetEnumerator();
        }
    }

    // The engine's loop and bookkeeping: messages, deferred destroys and copies of hierarchies.
    public static class Engine
    {
        internal static readonly ConcurrentQueue<Object> pendingDestroys = new ConcurrentQueue<Object>();
        private static readonly List<Behaviour> liveBehaviours = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();

        internal static Behaviour[] Live()
        {
            lock (liveBehaviours)
            {
                return liveBehaviours.Where(b => b).ToArray();
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
            {
                foreach (GameObject g in Hierarchy(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        internal static GameObject GameObjectOf(Object o)
        {
            return o is GameObject g ? g : (o as Component)?.gameObject;
        }

        internal static Transform TransformOf(Object o)
        {
            GameObject g = GameObjectOf(o);
            return g ? g.transform : null;
        }

        // Finds a message by name, private ones too; the most derived one wins.
        internal static void Send(Behaviour b, string message)
        {
            MethodInfo method;
            lock (messages)
            {
                if (!messages.TryGetValue((b.GetType(), message), out method))
                {
                    for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    messages[(b.GetType(), message)] = method;
                }
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // A message written as an iterator, such as an IEnumerator Start, only returns its
                // enumerator here, so none of its body runs; Unity runs such a Start as a
                // coroutine.
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Activate(GameObject root, Behaviour only = null)
        {
            if (!root || !root.inScene || !root.activeInHierarchy)
            {
                return;
            }
            List<Behaviour> behaviours = only != null ? new List<Behaviour> { only } : Hierarchy(root).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Behaviour>()).ToList();
            foreach (Behaviour b in behaviours.Where(x => !x.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (Behaviour b in behaviours.Where(x => x && x.enabled && !x.live))
            {
                b.live = true;
                lock (liveBehaviours)
                {
                    liveBehaviours.Add(b);
                }
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (Behaviour b in Hierarchy(root).SelectMany(g => g.GetComponents<Behaviour>()).Where(x => x.live))
            {
                Disable(b);
            }
        }

        internal static void Disable(Behaviour b)
        {
            b.live = false;
            lock (liveBehaviours)
            {
                liveBehaviours.Remove(b);
            }
            Send(b, "OnDisable");
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject g)
            {
                foreach (GameObject child in Hierarchy(g).ToList())
                {
                    foreach (Component c in child.components)
                    {
                        DestroyNow(c);
                    }
                    child.destroyed = true;
                }
                if (g.transform.parent)
                {
                    g.transform.parent.children.Remove(g.transform);
                }
                return;
            }
            if (obj is Behaviour b)
            {
                if (b.live)
                {
                    Disable(b);
                }
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            // A Transform passed on its own is only marked destroyed and stays attached; Unity
            // refuses to destroy a Transform and logs an error.
            if (obj is Component component && component.gameObject && !(obj is Transform))
            {
                component.gameObject.Detach(component);
            }
            obj.destroyed = true;
        }

        // Runs the destroys asked for since the last call.
        public static void FlushDestroys()
        {
            while (pendingDestroys.TryDequeue(out Object obj))
            {
                DestroyNow(obj);
            }
        }

        // One fixed step: Start for new behaviours, FixedUpdate on every live one, the invokes that
        // are due, then destroys.
        public static void FixedStep()
        {
            // Only Start, FixedUpdate and invoked methods are sent; Update and LateUpdate never
            // are, though Unity calls them every frame.
            Time.fixedTime += Time.fixedDeltaTime;
            Behaviour[] snapshot;
            lock (liveBehaviours)
            {
                snapshot = liveBehaviours.ToArray();
            }
            foreach (Behaviour b in snapshot)
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (Behaviour b in snapshot)
            {
                if (b.live)
                {
                    Send(b, "FixedUpdate");
                }
            }
            foreach (var call in invokes.Where(c => c.due <= Time.fixedTime + 1e-4f).ToList())
            {
                invokes.Remove(call);
                if (call.target)
                {
                    Send(call.target, call.method);
                }
            }
            FlushDestroys();
        }

        internal static Object Instantiate(Object original, Transform parent, bool activate = true)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                return original.CloneObject();
            }
            GameObject source = GameObjectOf(original);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Object o in map.Values.ToList())
            {
                if (o is Component)
                {
                    Remap(o, o.GetType(), map);
                }
            }
            if (parent)
            {
                copy.transform.parent = parent;
            }
            if (activate)
            {
                Activate(copy);
            }
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.layer = source.layer;
            copy.SetActiveQuietly(source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                // Every field of the component is copied, private and non-serialized ones too;
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // initial values.
                Component clone = (Component)c.CloneObject();
                if (clone is Behaviour b)
                {
                    b.awoken = b.started = b.live = false;
                }
                if (clone is Transform t)
                {
                    t.ResetLinks();
                }
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parentLink = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Points every reference inside a copied object at the copies, through arrays, lists and
        // structs.
        private static void Remap(object target, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType == typeof(Transform) && f.Name != "localPosition" && f.Name != "localRotation" && f.Name != "localScale")
                    {
                        continue;
                    }
                    if (f.DeclaringType == typeof(Component))
                    {
                        continue;
                    }
                    f.SetValue(target, RemapValue(f.GetValue(target), f.FieldType, map));
                }
            }
        }

        private static object RemapValue(object value, Type declared, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(RemapValue(copy.GetValue(i), array.GetType().GetElementType(), map), i);
                }
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                // Dictionaries are copied entry for entry with no remapping; Unity does not
                // serialize dictionaries, so its clones do not carry these entries.
                return Activator.CreateInstance(vt, value);
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    list.Add(RemapValue(item, vt.GetGenericArguments()[0], map));
                }
                return list;
            }
            if (vt.IsValueType)
            {
                Remap(value, vt, map);
            }
            return value;
        }
    }
}
