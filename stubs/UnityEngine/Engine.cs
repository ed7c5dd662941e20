// Stand-in for the Unity engine: the frame loop, plain sphere triggers, input and the built-in
// components that src/ uses. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>The frame loop that Unity runs; the host calls Step once a frame.</summary>
public static class Engine
{
    internal static readonly List<Transform> roots = new List<Transform>();
    internal static readonly List<GameObject> destroying = new List<GameObject>();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new();
    static HashSet<(Collider, Collider)> touching = new();
    static int frame;

    public static void Step()
    {
        frame++;
        List<GameObject> objects = GameObject.Active().ToList();
        List<MonoBehaviour> behaviours = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour b in behaviours.Where(b => !b.started).ToList())
        {
            b.started = true;
            Send(b, "Start");
        }
        behaviours.ForEach(b => Send(b, "FixedUpdate"));
        Trigger(objects);
        behaviours.ForEach(b => Send(b, "Update"));
        foreach (var r in routines.Where(r => r.frame <= frame).ToList())
        {
            routines.Remove(r);
            if (r.owner)
            {
                Resume(r.owner, r.routine);
            }
        }
        foreach (GameObject g in destroying)
        {
            (g.transform.parent?.children ?? roots).Remove(g.transform);
            g.transform.Tree().ToList().ForEach(t => t.gameObject.destroyed = true);
        }
        destroying.Clear();
        if (SceneManager.loading != null)
        {
            roots.Clear();
            routines.Clear();
            touching.Clear();
            (SceneManager.active, SceneManager.loading) = (SceneManager.loading, null);
            SceneManager.builder(SceneManager.active);
        }
    }

    /// <summary>
    /// Overlaps of the active colliders that begin or end send the trigger messages to both objects;
    /// an object destroyed earlier in the frame gets and causes no more of them.
    /// </summary>
    static void Trigger(List<GameObject> objects)
    {
        List<Collider> colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).ToList();
        var now = new HashSet<(Collider, Collider)>(colliders.SelectMany(a => colliders
            .Where(b => a != b && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
            .Select(b => (a, b))));
        foreach ((Collider a, Collider b) in now.Except(touching).Where(p => !destroying.Contains(p.Item1.gameObject) && !destroying.Contains(p.Item2.gameObject)))
        {
            a.gameObject.SendMessage("OnTriggerEnter", b);
        }
        foreach ((Collider a, Collider b) in touching.Except(now).Where(p => colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
        {
            a.gameObject.SendMessage("OnTriggerExit", b);
        }
        touching = now;
    }

    /// <summary>Messages are the scripts' methods, found by name.</summary>
    internal static void Send(MonoBehaviour b, string message, params object[] args)
    {
        if (b.started && b.gameObject.activeInHierarchy)
        {
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((owner, routine, frame + (int)MathF.Round(((WaitForSeconds)routine.Current).seconds / Time.deltaTime)));
        }
    }
}

public static class Time
{
    /// <summary>One fixed step, in Update and FixedUpdate alike.</summary>
    public static float deltaTime => 0.02f;
}

/// <summary>Reads the state that the host sets.</summary>
public static class Input
{
    public static bool anyKey;
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>A sphere of the radius that the host sets.</summary>
public class Collider : Component
{
    public float radius = 0.5f;
}

public class Animator : Component
{
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();

    public void SetFloat(string name, float value) => floats[name] = value;

    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;
}
