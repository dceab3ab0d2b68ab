// Stand-in for the Unity engine: only what the scripts call. The engine is not rebuilt;
// Engine.Tick is the host's frame loop (Start, FixedUpdate, Update, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool m_destroyed;

    public static void Destroy(Object obj)
    {
        if (obj == null)
            return;
        // Destruction is immediate here: the object counts as null and OnDestroy runs at once,
        // while Unity destroys it at the end of the current frame.
        obj.m_destroyed = true;
        if (obj is GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                Destroy(child.gameObject);
            foreach (Component component in go.components)
                Destroy(component);
            go.transform.parent = null;
        }
        else if (obj is MonoBehaviour behaviour)
            behaviour.Send("OnDestroy");
    }

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b)
    {
        bool a_null = (object)a == null || a.m_destroyed;
        bool b_null = (object)b == null || b.m_destroyed;
        return a_null || b_null ? a_null && b_null : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object other) { return base.Equals(other); }
    public override int GetHashCode() { return base.GetHashCode(); }
}

public class GameObject : Object
{
    public string name;
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();
    bool m_active = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            Engine.s_behaviours.Add(behaviour);
            behaviour.Send("Awake");
        }
        return component;
    }

    public T GetComponent<T>() where T : class
    {
        foreach (Component component in components)
            if (component is T found)
                return found;
        return null;
    }

    /// <summary>
    /// Only this object's flag changes: no OnEnable or OnDisable runs, coroutines go on, and
    /// children keep updating, since Tick checks only each behaviour's own object. In Unity,
    /// deactivation reaches the whole hierarchy.
    /// </summary>
    public void SetActive(bool value) { m_active = value; }
    public bool activeSelf { get { return m_active; } }

    public void SendMessage(string method, object value = null)
    {
        // A message that no component handles is dropped silently; Unity's default logs an error
        // for a missing receiver.
        foreach (Component component in components.ToArray())
            component.Send(method, value);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

    public T GetComponentInParent<T>() where T : class
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            T found = t.gameObject.GetComponent<T>();
            if (found != null)
                return found;
        }
        return null;
    }

    // Messages are found by name, private ones too, on the class or its bases.
    internal object Send(string method, object value = null)
    {
        for (Type type = GetType(); type != null; type = type.BaseType)
        {
            MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (info != null)
                return info.Invoke(this, info.GetParameters().Length == 0 ? null : new[] { value });
        }
        return null;
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();
    Transform m_parent;

    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation;

    public Transform parent
    {
        get { return m_parent; }
        set
        {
            if ((object)m_parent != null)
                m_parent.children.Remove(this);
            // Only the link changes and localPosition is kept, whereas Unity's parent setter keeps
            // the world position.
            m_parent = value;
            if ((object)value != null)
                value.children.Add(this);
        }
    }
}

public class MonoBehaviour : Component
{
    public bool enabled = true;
    internal bool m_started;

    public void StartCoroutine(IEnumerator routine)
    {
        Engine.Coroutine coroutine = new Engine.Coroutine { owner = this, body = routine };
        if (coroutine.Step())
            Engine.s_coroutines.Add(coroutine);
    }
    public void StartCoroutine(string method, object value) { StartCoroutine((IEnumerator)Send(method, value)); }
}

public static class Engine
{
    internal class Coroutine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public float resume_time;
        public int frame;

        // Runs up to the next yield; false when the coroutine has ended.
        public bool Step()
        {
            if (!body.MoveNext())
                return false;
            WaitForSeconds wait = body.Current as WaitForSeconds;
            resume_time = Time.time + (wait == null ? 0 : wait.seconds);
            frame = s_frame;
            return true;
        }
    }

    internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
    internal static List<Coroutine> s_coroutines = new List<Coroutine>();
    static int s_frame;

    public static void Tick(float seconds)
    {
        s_frame++;
        Time.time += seconds;
        Time.deltaTime = seconds;
        s_behaviours.RemoveAll(b => b.m_destroyed);
        foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
        {
            if (behaviour.m_destroyed || !behaviour.enabled || !behaviour.gameObject.activeSelf)
                continue;
            if (!behaviour.m_started)
            {
                behaviour.m_started = true;
                behaviour.Send("Start");
            }
            // FixedUpdate runs once per tick, before Update, instead of on Unity's fixed timestep,
            // which may run it several times or not at all in a frame.
            behaviour.Send("FixedUpdate");
            behaviour.Send("Update");
        }
        List<Coroutine> waiting = s_coroutines;
        s_coroutines = new List<Coroutine>();
        foreach (Coroutine coroutine in waiting)
        {
            if (coroutine.owner.m_destroyed)
                continue;
            if (coroutine.frame == s_frame || Time.time + 0.0001f < coroutine.resume_time || coroutine.Step())
                s_coroutines.Add(coroutine);
        }
    }
}

public static class Time
{
    public static float time;
    public static float deltaTime;
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
}

public struct Quaternion
{
    public Vector3 eulerAngles;

    public static Quaternion Euler(float x, float y, float z)
    {
        return new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }
}

public struct Rect
{
    public float xMin, yMin, xMax, yMax;

    public Rect(float x, float y, float width, float height)
    {
        xMin = x;
        yMin = y;
        xMax = x + width;
        yMax = y + height;
    }
}

public struct Color
{
    public float r, g, b, a;

    public static Color white { get { return new Color { r = 1, g = 1, b = 1, a = 1 }; } }
}

public class AnimationCurve
{
    float m_time_start, m_value_start, m_time_end, m_value_end;

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
    {
        return new AnimationCurve { m_time_start = timeStart, m_value_start = valueStart,
            m_time_end = timeEnd, m_value_end = valueEnd };
    }

    public float Evaluate(float time)
    {
        float f = Math.Clamp((time - m_time_start) / (m_time_end - m_time_start), 0f, 1f);
        return m_value_start + (m_value_end - m_value_start) * f;
    }
}

public static class Debug
{
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
}

public static class Random
{
    static readonly System.Random s_random = new System.Random();

    public static int Range(int min, int max) { return s_random.Next(min, max); }
}

public class Texture
{
}

public static class PlayerPrefs
{
    static readonly Dictionary<string, int> s_ints = new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return s_ints.TryGetValue(key, out value) ? value : defaultValue;
    }
    public static void SetInt(string key, int value) { s_ints[key] = value; }
    /// <summary>
    /// Nothing is written: the values last only while the process runs, unlike Unity, which saves
    /// prefs to disk.
    /// </summary>
    public static void Save()
    {
    }
}
