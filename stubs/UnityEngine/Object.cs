// Stand-in for the Unity engine: objects, components and the transform hierarchy that src/ uses.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>A destroyed object, or a component of one, tests false.</summary>
    public static implicit operator bool(Object o) => o is not null && !(o as GameObject ?? ((Component)o).gameObject).destroyed;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        var copies = new Dictionary<Object, Object>();
        GameObject copy = Copy(original as GameObject ?? (original as Component).gameObject, copies);
        copy.name += "(Clone)";
        copy.transform.parent = parent;
        (copy.transform.position, copy.transform.rotation) = (position, rotation);
        // References that point inside the copied tree are pointed at the copies.
        foreach (Component c in copies.Values.OfType<Component>())
        {
            foreach (FieldInfo field in c.GetType().GetFields())
            {
                if (field.GetValue(c) is Object o && copies.TryGetValue(o, out Object target))
                {
                    field.SetValue(c, target);
                }
            }
        }
        return (T)copies[original];
    }

    static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(original.name, true) { tag = original.tag };
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        foreach (Component c in original.components.Skip(1))
        {
            copies[c] = copy.Add(c.Clone(copy));
        }
        foreach (Transform child in original.transform.children)
        {
            Transform t = Copy(child.gameObject, copies).transform;
            t.parent = copy.transform;
            (t.localPosition, t.localRotation) = (child.localPosition, child.localRotation);
        }
        return copy;
    }

    /// <summary>It and its children leave the scene at the end of the frame.</summary>
    public static void Destroy(GameObject obj) => Engine.destroying.Add(obj);

    public static T[] FindObjectsOfType<T>() where T : Object => GameObject.Active().SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    internal readonly List<Component> components = new List<Component>();
    internal bool destroyed;

    /// <summary>A prefab stays out of the scene: not found, not stepped, kept when a scene is left.</summary>
    public GameObject(string name, bool prefab = false)
    {
        this.name = name;
        transform = Add(new Transform());
        if (!prefab)
        {
            Engine.roots.Add(transform);
        }
    }

    public Transform transform { get; }
    public GameObject gameObject => this;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only the flag changes here: no OnEnable or OnDisable is sent, as Unity would send.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new() => Add(new T());

    internal T Add<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInParent<T>()
    {
        T found = GetComponent<T>();
        return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
    }

    public void SendMessage(string methodName, object value = null)
    {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
        {
            // A script whose Start has not run yet gets no message here, and a name that no script
            // has is skipped silently; Unity's SendMessage reaches such scripts and by default
            // logs an error when no receiver exists.
            Engine.Send(b, methodName, value == null ? new object[0] : new[] { value });
        }
    }

    public static GameObject Find(string name) => Active().FirstOrDefault(g => g.name == name);

    /// <summary>
    /// An undefined tag gives null in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Active().FirstOrDefault(g => g.tag == tag);

    public static GameObject[] FindGameObjectsWithTag(string tag) => Active().Where(g => g.tag == tag).ToArray();

    /// <summary>The scene's active objects, parents before their children.</summary>
    internal static IEnumerable<GameObject> Active() => Engine.roots.ToList().SelectMany(t => t.Tree()).Select(t => t.gameObject).Where(g => g.activeInHierarchy);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

    internal Component Clone(GameObject owner)
    {
        // MemberwiseClone copies every field, private ones and the started flag too, and shares
        // lists and arrays with the original; Unity's Instantiate makes fresh copies of serialized
        // state and runs Start on each new instance.
        var c = (Component)MemberwiseClone();
        c.gameObject = owner;
        return c;
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    /// <summary>Runs the routine up to its first yield at once.</summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
}

/// <summary>Position and rotation, without scale; the world values go through the parents.</summary>
public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentTransform;

    /// <summary>Keeps the world position and rotation, as Unity does.</summary>
    public Transform parent
    {
        get => parentTransform;
        set
        {
            (Vector3 p, Quaternion r) = (position, rotation);
            (parentTransform?.children ?? Engine.roots).Remove(this);
            parentTransform = value;
            (value?.children ?? Engine.roots).Add(this);
            (position, rotation) = (p, r);
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);

    public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

    public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

    public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);

    internal IEnumerable<Transform> Tree() => children.ToList().SelectMany(c => c.Tree()).Prepend(this);
}
