using System;
using UnityEngine;
using Xunit;

/// <summary>Scene-building steps the test files share (brought in with <c>using static TestScene;</c>).</summary>
public static class TestScene
{
    /// <summary>Builds a scene as a level load does: Awake runs once the builder returns.</summary>
    public static void Scene(Action build)
    {
        Host.RegisterScene(0, build);
        Host.LoadScene(0);
    }

    /// <summary>Adds a component and sets its serialized fields from name, value pairs.</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) {
            Host.SetField(c, (string)fields[i], fields[i + 1]);
        }
        return c;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>A key down for one frame, then up for one.</summary>
    public static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " but was " + actual.x + ", " + actual.y + ", " + actual.z);
    }
}
