// Stand-in for the Unity engine: objects, components, the hierarchy, Instantiate/Destroy, the life
// cycle (Awake, Start, Update, OnDestroy found by reflection), coroutines and the frame driver
// (Frame) that only the host and the tests call. Written from the game's callers; plain and headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HeaderAttribute : Attribute
{
    public readonly string header;
    public HeaderAttribute(string header) => this.header = header;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public readonly Type type;
    public RequireComponent(Type type) => this.type = type;
}

public class Object
{
    private string objectName = string.Empty;
    internal bool destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    public override string ToString() => name;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();

    // A destroyed object compares equal to null and is false, as in Unity.
    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
    public static bool operator ==(Object a, Object b)
    {
        if (a is null) return b is null || b.destroyed;
        if (b is null) return a.destroyed;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
    {
        if (original is GameObject || original is Component)
            return (T)Engine.Clone(original, parent);
        Object copy = (Object)original.MemberwiseClone();
        copy.name = original.name + "(Clone)";
        return (T)copy;
    }

    /// <summary>Takes effect at the end of the frame (end of Frame.Step).</summary>
    public static void Destroy(Object obj)
    {
        if (obj && !Engine.pendingDestroy.Contains(obj))
            Engine.pendingDestroy.Add(obj);
    }

    /// <summary>Objects active in the hierarchy; the array's runtime type is type[].</summary>
    public static Object[] FindObjectsOfType(Type type)
    {
        List<Object> found = new List<Object>();
        foreach (GameObject go in Engine.objects)
        {
            if (go.destroyed || !go.activeInHierarchy) continue;
            if (type.IsInstanceOfType(go)) found.Add(go);
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c)) found.Add(c);
        }
        Array result = Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
        return (Object[])(object)result;
    }

    public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    private readonly Transform ownTransform;

    public GameObject(string name)
    {
        this.name = name;
        // Every GameObject gets a RectTransform here, where Unity's new GameObject(name) gets a
        // plain Transform.
        ownTransform = new RectTransform();
        Engine.Attach(this, ownTransform);
        Engine.objects.Add(this);
    }

    public Transform transform => ownTransform;
    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy
    {
        get => !destroyed && active && (ownTransform.parentTransform == null || ownTransform.parentTransform.gameObject.activeInHierarchy);
    }

    public void SetActive(bool value)
    {
        if (active == value) return;
        bool was = activeInHierarchy;
        active = value;
        if (!was && activeInHierarchy) Engine.AwakeTree(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return ownTransform;
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.type) == null) AddComponent(r.type);
        Component c = (Component)Activator.CreateInstance(type, true);
        Engine.Attach(this, c);
        if (activeInHierarchy) Engine.Awake(c);
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in components) if (c is T t) return t;
        return default(T);
    }
    public Component GetComponent(Type type)
    {
        foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
        return null;
    }
    public T[] GetComponents<T>()
    {
        List<T> found = new List<T>();
        foreach (Component c in components) if (c is T t) found.Add(t);
        return found.ToArray();
    }

    /// <summary>Self first (always searched), then children depth-first in sibling order; active children only unless includeInactive.</summary>
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        T[] found = GetComponentsInChildren<T>(includeInactive);
        return found.Length > 0 ? found[0] : default(T);
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> found = new List<T>();
        Collect(this, true, found, includeInactive);
        return found.ToArray();
    }
    private static void Collect<T>(GameObject go, bool self, List<T> found, bool includeInactive)
    {
        if (!self && !includeInactive && !go.activeInHierarchy) return;
        foreach (Component c in go.components) if (c is T t) found.Add(t);
        foreach (Transform child in go.ownTransform.children) Collect(child.gameObject, false, found, includeInactive);
    }

    public T GetComponentInParent<T>()
    {
        for (Transform t = ownTransform; t != null; t = t.parentTransform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            foreach (Component c in t.gameObject.components) if (c is T found) return found;
        }
        return default(T);
    }
}

public class Component : Object
{
    internal GameObject owner;
    internal bool awoken, started;

    public GameObject gameObject => owner;
    public Transform transform => owner != null ? owner.transform : null;
    public override string name
    {
        get => owner != null ? owner.name : base.name;
        set { if (owner != null) owner.name = value; else base.name = value; }
    }

    public T GetComponent<T>() => owner.GetComponent<T>();
    public Component GetComponent(Type type) => owner.GetComponent(type);
    public T[] GetComponents<T>() => owner.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
}

public class Transform : Component, IEnumerable
{
    internal Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();

    [SerializeField] private Vector3 position;
    [SerializeField] private Quaternion rotation = Quaternion.identity;
    [SerializeField] private Vector3 scale = Vector3.one;

    public Vector3 localPosition { get => position; set => position = value; }
    public Quaternion localRotation { get => rotation; set => rotation = value; }
    public Vector3 localScale { get => scale; set => scale = value; }
    public Vector3 localEulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    /// <summary>Stand-in: the local angles of this transform and its parents added up.</summary>
    public Vector3 eulerAngles
    {
        get
        {
            Vector3 sum = Vector3.zero;
            for (Transform t = this; t != null; t = t.parentTransform) sum = sum + t.rotation.RawAngles;
            return Quaternion.Euler(sum).eulerAngles;
        }
    }
    public void Rotate(Vector3 eulers) => rotation = Quaternion.Euler(rotation.RawAngles + eulers);

    public Transform parent => parentTransform;
    public bool IsChildOf(Transform parent)
    {
        for (Transform t = this; t != null; t = t.parentTransform) if (t == parent) return true;
        return false;
    }
    public void DetachChildren()
    {
        foreach (Transform child in children.ToArray()) child.SetParent(null);
    }
    public void SetParent(Transform parent) => SetParent(parent, true);
    /// <summary>
    /// worldPositionStays is ignored and local values never change, unlike Unity, which by default
    /// adjusts the local position, rotation and scale to keep the world pose.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        bool was = gameObject.activeInHierarchy;
        if (parentTransform != null) parentTransform.children.Remove(this);
        parentTransform = parent;
        if (parent != null) parent.children.Add(this);
        if (!was && gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
    }

    /// <summary>Direct child by name; "a/b" walks down a path.</summary>
    public Transform Find(string path)
    {
        Transform current = this;
        foreach (string part in path.Split('/'))
        {
            current = current.children.Find(c => c.name == part);
            if (current == null) return null;
        }
        return current;
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// A root reports 0 here, where Unity gives its index among the scene's root objects.
    /// SetSiblingIndex likewise does nothing for a root, where Unity reorders the roots.
    /// </summary>
    public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : 0;
    public void SetSiblingIndex(int index)
    {
        if (parentTransform == null) return;
        List<Transform> list = parentTransform.children;
        list.Remove(this);
        list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
    }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    /// <summary>By index, as Unity does: a child detached during the loop makes the next one skipped.</summary>
    public IEnumerator GetEnumerator()
    {
        for (int i = 0; i < children.Count; i++)
            yield return children[i];
    }
}

public class RectTransform : Transform
{
    [SerializeField] private Vector2 anchored;
    [SerializeField] private Vector2 size;
    [SerializeField] private Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

    public Vector2 anchoredPosition { get => anchored; set => anchored = value; }
    public Vector2 sizeDelta { get => size; set => size = value; }
    public Vector2 pivot { get => pivotPoint; set => pivotPoint = value; }
}

public class Behaviour : Component
{
    [SerializeField] private bool enabledFlag = true;
    /// <summary>
    /// Setting enabled only flips the flag, while Unity also calls OnEnable or OnDisable. Those
    /// messages are never sent by this stub.
    /// </summary>
    public bool enabled { get => enabledFlag; set => enabledFlag = value; }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal int frame;
    internal float until;
    internal bool done;
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>
/// The frame driver: only the host and the tests call it (Unity's player loop in the real engine).
/// </summary>
public static class Frame
{
    /// <summary>Advances time, runs pending Starts, Updates, due coroutines, then pending destroys.</summary>
    public static void Step(float seconds)
    {
        Time.unscaledDeltaTime = seconds;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Time.unscaledTime += seconds;
        Engine.frame++;

        Component[] starts = Engine.pendingStart.ToArray();
        Engine.pendingStart.Clear();
        foreach (Component c in starts)
        {
            if (c.destroyed) continue;
            if (!Engine.Runs(c)) { Engine.pendingStart.Add(c); continue; }
            c.started = true;
            Engine.Call(c, "Start");
        }

        foreach (Component c in Engine.components.ToArray())
            if (c.started && !c.destroyed && Engine.Runs(c))
                Engine.Call(c, "Update");

        Action[] answers = Engine.nextFrame.ToArray();
        Engine.nextFrame.Clear();
        foreach (Action answer in answers)
            answer();

        foreach (Coroutine co in Engine.coroutines.ToArray())
        {
            if (co.done) continue;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) Engine.Finish(co);
            else if (Engine.frame > co.frame && Time.time >= co.until) Engine.Advance(co);
        }

        Engine.FlushDestroys();
    }

    /// <summary>
    /// For tests: destroys every live object now (calling OnDestroy), clears coroutines and
    /// pending work, and resets Time. Registered scene builders are kept.
    /// </summary>
    public static void Reset()
    {
        foreach (GameObject go in Engine.objects.ToArray())
        {
            if (go.destroyed || go.transform.parent != null) continue;
            try { Engine.DestroyNow(go); }
            catch (Exception e) { Debug.LogError(e); }
        }
        Engine.objects.Clear();
        Engine.components.Clear();
        Engine.pendingStart.Clear();
        Engine.pendingDestroy.Clear();
        Engine.coroutines.Clear();
        Engine.nextFrame.Clear();
        Engine.frame = 0;
        Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.unscaledTime = 0f;
        Time.timeScale = 1f;
    }
}

internal static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Component> components = new List<Component>();
    internal static readonly List<Component> pendingStart = new List<Component>();
    internal static readonly List<Object> pendingDestroy = new List<Object>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Action> nextFrame = new List<Action>(); // e.g. the store's answers
    internal static int frame;

    private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    private static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

    internal static void Attach(GameObject go, Component c)
    {
        c.owner = go;
        go.components.Add(c);
        components.Add(c);
    }

    internal static bool Runs(Component c)
    {
        return c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
    }

    // Like Unity: a private or public parameterless method of that name on the type or its bases.
    internal static void Call(Component c, string name)
    {
        // Only Awake, Start, Update and OnDestroy are ever called here. Unity also sends messages
        // such as OnEnable, OnDisable, LateUpdate and FixedUpdate.
        Type type = c.GetType();
        MethodInfo method;
        if (!methods.TryGetValue((type, name), out method))
        {
            for (Type t = type; method == null && t != null && t != typeof(Component); t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = method;
        }
        if (method == null) return;
        // An exception thrown by the script leaves Frame.Step at once and skips the rest of the
        // frame. Unity instead logs the exception and goes on with the other scripts.
        object result = method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        // Any of the called methods that returns IEnumerator is started as a coroutine here. Among
        // these messages, Unity runs only Start this way.
        if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
    }

    internal static void Awake(Component c)
    {
        if (c.awoken) return;
        c.awoken = true;
        pendingStart.Add(c);
        Call(c, "Awake");
    }

    internal static void AwakeTree(GameObject root)
    {
        List<GameObject> tree = new List<GameObject>();
        Gather(root, tree);
        foreach (GameObject go in tree)
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed && go.activeInHierarchy) Awake(c);
    }

    private static void Gather(GameObject go, List<GameObject> into)
    {
        into.Add(go);
        foreach (Transform child in go.transform.children) Gather(child.gameObject, into);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
            return null;
        }
        Coroutine co = new Coroutine { owner = owner };
        co.stack.Push(routine);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    // Runs the routine up to its next yield; a yielded IEnumerator runs nested right away.
    // WaitForSeconds allows 0.1 ms of float rounding, so stepping exactly s seconds resumes it.
    internal static void Advance(Coroutine co)
    {
        try
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.frame = frame;
                co.until = yielded is WaitForSeconds wait ? Time.time + wait.seconds - 1e-4f : float.NegativeInfinity;
                return;
            }
        }
        catch
        {
            Finish(co);
            // A coroutine that throws is stopped and its exception is rethrown to the caller,
            // whereas Unity logs it and carries on.
            throw;
        }
        Finish(co);
    }

    internal static void Finish(Coroutine co)
    {
        co.done = true;
        coroutines.Remove(co);
    }

    internal static void FlushDestroys()
    {
        while (pendingDestroy.Count > 0)
        {
            Object[] batch = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in batch) DestroyNow(o);
        }
        objects.RemoveAll(go => go.destroyed);
        components.RemoveAll(c => c.destroyed);
    }

    internal static void DestroyNow(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Gather(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
            Transform t = go.transform;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            t.parentTransform = null;
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
        }
        else if (o is Component c)
        {
            if (c is Transform) { Debug.LogError("Can't destroy a Transform; destroy its GameObject"); return; }
            if (c.awoken) Call(c, "OnDestroy");
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }
        else
            o.destroyed = true;
    }

    // Instantiate: clones the hierarchy with its components, then wakes it (parented first).
    internal static Object Clone(Object original, Transform parent)
    {
        GameObject root = original as GameObject ?? ((Component)original).gameObject;
        Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        List<(Component, Component)> pairs = new List<(Component, Component)>();
        GameObject copy = CopyTree(root, null, map, pairs);
        copy.name = root.name + "(Clone)";
        foreach ((Component from, Component to) in pairs)
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        if (parent != null) copy.transform.SetParent(parent, false);
        copy.SetActive(root.activeSelf);
        return map[original];
    }

    private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        GameObject copy = new GameObject(source.name);
        copy.active = parent != null && source.active; // the root stays inactive until it is built
        if (parent != null) { copy.transform.parentTransform = parent; parent.children.Add(copy.transform); }
        map[source] = copy;
        map[source.transform] = copy.transform;
        pairs.Add((source.transform, copy.transform));
        foreach (Component c in source.components)
        {
            if (c is Transform) continue;
            Component n = (Component)Activator.CreateInstance(c.GetType(), true);
            Attach(copy, n);
            map[c] = n;
            pairs.Add((c, n));
        }
        foreach (Transform child in source.transform.children)
            CopyTree(child.gameObject, copy.transform, map, pairs);
        return copy;
    }

    // Public and [SerializeField] instance fields, from the runtime type up to Component.
    private static FieldInfo[] SerializedFields(Type type)
    {
        FieldInfo[] found;
        if (fields.TryGetValue(type, out found)) return found;
        List<FieldInfo> list = new List<FieldInfo>();
        for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized)
                    list.Add(f);
        return fields[type] = list.ToArray();
    }

    private static object CopyValue(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o)
            return map.TryGetValue(o, out Object mapped) ? mapped : o;
        if (value is UnityEvent e)
            return e.CopyWith(action => action.Target is Object target && map.TryGetValue(target, out Object mappedTarget)
                ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mappedTarget, action.Method)
                : action);
        if (value is Array array && array.Rank == 1)
        {
            Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
            return copy;
        }
        if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
        {
            IList copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(CopyValue(item, map));
            return copy;
        }
        // Other values pass through unchanged. A class-typed field, such as a List of a plain
        // serializable class or a Dictionary, therefore ends up shared with the original. Unity
        // would instead deep-copy a serializable class and leave an unserialized type at the
        // clone's own initial value.
        return value;
    }
}
