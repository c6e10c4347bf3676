// Plain stand-in for the Unity engine: scripts get its messages.
global using Vector3 = System.Numerics.Vector3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class Object
{
    internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private bool destroyed;

    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    /// <summary>
    /// Destroy acts at once, sending OnDisable and OnDestroy and marking the object dead, while
    /// Unity defers destruction to the end of the current frame.
    /// </summary>
    public static void Destroy(Object o)
    {
        if (o is Component c && c.gameObject.components.Remove(c))
        {
            Send(c, "OnDisable");
            Send(c, "OnDestroy");
        }
        (o as GameObject)?.components.ToList().ForEach(Destroy);
        o.destroyed = true;
        Application.scene.Remove(o as GameObject);
    }

    public static void DontDestroyOnLoad(Object o) { }

    public static T FindObjectOfType<T>() => Application.Components.OfType<T>().FirstOrDefault();

    internal static void Send(Object o, string message)
    {
        try { o.GetType().GetMethod(message, All)?.Invoke(o, null); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException.Message); }
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public Transform transform = new();

    public GameObject() => Application.scene.Add(this);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>(params (string, object)[] serializedFields) where T : Component, new()
    {
        var component = new T { gameObject = this };
        foreach (var (name, value) in serializedFields)
            typeof(T).GetField(name, All).SetValue(component, value);
        components.Add(component);
        Send(component, "Awake");
        if (component)
            Send(component, "OnEnable");
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component { internal bool started; }

public class Transform { public Vector3 position; }

public class Texture2D
{
    internal byte[] data;
    public Texture2D(int width, int height) { }
    public void LoadRawTextureData(byte[] data) => this.data = data;
    public void Apply() { }
}

public class CanvasGroup : Component
{
    public float alpha = 1;
    public bool blocksRaycasts = true, interactable = true;
}

public static class Application
{
    internal static readonly List<GameObject> scene = new();
    internal static Component[] Components => scene.SelectMany(g => g.components).ToArray();

    public static void Frame()
    {
        (Input.down, Input.pressed) = (Input.pressed, new());
        foreach (var script in Components.OfType<MonoBehaviour>())
        {
            if (script && !script.started)
                Object.Send(script, "Start");
            script.started = true;
            if (script)
                Object.Send(script, "Update");
        }
    }

    public static void Quit()
    {
        foreach (var script in Components)
            Object.Send(script, "OnApplicationQuit");
        scene.ToList().ForEach(Object.Destroy);
    }
}

public enum KeyCode { R, T }

public static class Input
{
    public static HashSet<KeyCode> pressed = new(), down = pressed;
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

/// <summary>
/// The frame time is fixed at 0.02 seconds, unlike Unity, where it is measured each frame.
/// </summary>
public static class Time { public const float deltaTime = 0.02f; }

public static class Random
{
    /// <summary>
    /// The fixed seed 0 repeats the same numbers on every run, unlike Unity, which seeds randomly.
    /// </summary>
    private static readonly System.Random random = new(0);
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Debug
{
    public static void Log(object message, Object context = null) => Console.WriteLine(message);
    public static void LogWarning(object message) => Log("Warning: " + message);
    public static void LogError(object message, Object context = null) => Log("Error: " + message);
}

public struct Vector2
{
    public float x, y;
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}
