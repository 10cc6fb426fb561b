using UnityEngine;

/// <summary>
/// What a scene file holds, written in code: objects with a name, place, tag and layer, their
/// components, and the serialized values of those components (set by name with Host.SetField).
/// </summary>
internal static class Scene
{
    public static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = null, int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        if (parent) {
            go.transform.parent = parent;
        }
        if (tag != null) {
            go.tag = tag;
        }
        go.layer = layer;
        return go;
    }

    /// <summary>
    /// Adds the component and sets its serialized fields: name, value, name, value...
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    public static void Set(Object target, params object[] fields)
    {
        for (int i = 0; i + 1 < fields.Length; i += 2) {
            Host.SetField(target, (string)fields[i], fields[i + 1]);
        }
    }

    public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center = default(Vector3), bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// A solid box centred on position: a wall, a floor, a piece of furniture.
    /// </summary>
    public static GameObject Solid(string name, Vector3 position, Vector3 size, Transform parent, int layer, string tag = null)
    {
        GameObject go = Make(name, position, parent, tag, layer);
        Box(go, size);
        return go;
    }

    public static GUIText Text(string name, string text, Transform parent)
    {
        GUIText gt = Make(name, Vector3.zero, parent).AddComponent<GUIText>();
        gt.text = text;
        return gt;
    }

    public static AudioSource Sound(GameObject go, string clip, float length)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Host.CreateClip(clip, length);
        source.playOnAwake = false;
        return source;
    }
}
