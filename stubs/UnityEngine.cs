// Stand-in for the Unity engine (UnityEngine), which can't run here: a GameObject tree with components,
// Unity's object equality and destroy timing, Instantiate copying as Unity does, and the value types,
// sprites, textures and fonts the mod calls. Nothing renders. Only the members that src/ calls, plus
// what the loader and game stand-ins need.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    static readonly List<Object> pending = new();
    internal bool destroyed;

    public virtual string name { get; set; }

    static bool Alive(Object o) => o is not null && !o.destroyed;

    // A destroyed object compares equal to null and is false as a bool, as in Unity.
    public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);
    public override bool Equals(object other) => other is Object o && this == o;
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

    /// <summary>Acts at the end of the frame.</summary>
    public static void Destroy(Object obj) { if (obj is not null) pending.Add(obj); }
    public static void DestroyImmediate(Object obj) => obj?.Kill();

    internal virtual void Kill() => destroyed = true;

    internal static void DestroyPending()
    {
        var now = pending.ToArray();
        pending.Clear();
        foreach (var obj in now) obj.Kill();
    }

    /// <summary>Drops every object of the loaded scene.</summary>
    internal static void UnloadScene()
    {
        pending.Clear();
        foreach (var go in GameObject.all.ToArray()) go.Kill();
    }

    public static T Instantiate<T>(T original) where T : Object => (T)original.Clone(null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)original.Clone(parent);

    /// <summary>
    /// Instantiate on a component copies only that component here; Unity copies the component's
    /// whole GameObject and returns the copy's matching component.
    /// </summary>
    internal virtual Object Clone(Transform parent) => ShallowCopy();
    internal Object ShallowCopy() => (Object)MemberwiseClone();

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    /// <summary>Every live object of the loaded scene.</summary>
    internal static readonly List<GameObject> all = new();
    internal List<Component> components = new();
    bool activeSelf = true;

    public GameObject(string name)
    {
        this.name = name;
        components.Add(new RectTransform { gameObject = this });
        all.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    public bool active { get => activeInHierarchy; set => activeSelf = value; }
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        if (transform is T self) return self;
        var component = new T { gameObject = this };
        components.Add(component);
        // Awake runs at once here, even when the object or a parent is inactive; Unity waits until
        // the GameObject becomes active.
        if (component is MonoBehaviour behaviour) behaviour.Awake();
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>()
    {
        // Components on inactive children are returned too here, whereas Unity's
        // GetComponentInChildren skips inactive GameObjects unless asked to include them.
        var found = GetComponent<T>();
        for (int i = 0; found is null && i < transform.childCount; i++)
            found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
        return found;
    }

    /// <summary>Takes a name, or a path from a root; finds active objects only.</summary>
    public static GameObject Find(string name)
    {
        var path = name.Split('/');
        foreach (var go in all)
        {
            if (go.name != path[0] || (path.Length > 1 && go.transform.parent is not null)) continue;
            var t = go.transform;
            foreach (var part in path.Skip(1)) t = t?.FindChild(part);
            if (t is not null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    internal override void Kill()
    {
        if (destroyed) return;
        destroyed = true;
        all.Remove(this);
        transform.parent = null;
        foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
        foreach (var component in components) component.destroyed = true;
    }

    /// <summary>
    /// Copies the tree as Unity does: the copy owns copies of the children and components, references
    /// into the copied tree point into the copy, and the copy's MonoBehaviours wake.
    /// </summary>
    internal override Object Clone(Transform parent)
    {
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var copy = Copy(this, parent, map);
        copy.name = name + "(Clone)";
        foreach (var component in map.Values.OfType<Component>())
            for (var type = component.GetType(); type is not null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                        field.SetValue(component, mapped);
        foreach (var behaviour in map.Values.OfType<MonoBehaviour>()) behaviour.Awake();
        return copy;
    }

    static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var go = (GameObject)source.ShallowCopy();
        go.components = new();
        all.Add(go);
        map[source] = go;
        foreach (var component in source.components)
        {
            var copy = (Component)component.ShallowCopy();
            copy.gameObject = go;
            go.components.Add(copy);
            map[component] = copy;
        }
        go.transform.children = new();
        go.transform.parentTransform = null;
        go.transform.parent = parent;
        foreach (var child in source.transform.children) Copy(child.gameObject, go.transform, map);
        return go;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    internal override void Kill()
    {
        destroyed = true;
        gameObject.components.Remove(this);
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    protected internal virtual void Awake() { }
}

public class ScriptableObject : Object { }

public class Canvas : Behaviour { }

public class Transform : Component
{
    internal Transform parentTransform;
    internal List<Transform> children = new();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion localRotation;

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

    public int childCount => children.Count;
    public int GetChildCount() => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform FindChild(string name) => children.FirstOrDefault(child => child.name == name);
}

public class RectTransform : Transform
{
    public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta, offsetMin, offsetMax;
}

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => new(0f, 0f);
    public static Vector2 one => new(1f, 1f);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => new(0f, 0f, 0f);
    public static Vector3 one => new(1f, 1f, 1f);
}

/// <summary>Holds the Euler angles it was made from; nothing here rotates.</summary>
public record struct Quaternion(Vector3 eulerAngles)
{
    public static Quaternion Euler(float x, float y, float z) => new(new Vector3(x, y, z));
}

public record struct Color(float r, float g, float b, float a = 1f)
{
    public static Color white => new(1f, 1f, 1f);
}

public record struct Rect(float x, float y, float width, float height);

public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

public class Font : Object { }

public static class Resources
{
    /// <summary>
    /// Each call makes a new object named after the path, whereas Unity hands back its existing
    /// built-in asset.
    /// </summary>
    public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
}

public class Texture2D : Object
{
    public int width, height;
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    public Vector2 pivot;
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = pivot };
}

public static class ImageConversion
{
    static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    /// <summary>Takes a PNG's size from its header; the pixels are not decoded.</summary>
    public static bool LoadImage(Texture2D tex, byte[] data)
    {
        if (data is null || data.Length < 24 || !data.Take(8).SequenceEqual(PngSignature)) return false;
        tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
        tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
        return true;
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>The game clock, advanced by the loader stand-in at the end of each frame.</summary>
public static class Time
{
    public static float time { get; internal set; }
    /// <summary>
    /// Every frame is a fixed 0.1 seconds here, while Unity's deltaTime follows the real frame
    /// time.
    /// </summary>
    public static float deltaTime => 0.1f;
    public static int frameCount { get; internal set; }
}
