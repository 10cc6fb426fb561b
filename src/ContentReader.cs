using UnityEngine;
using System.Collections;

/// <summary>
/// This is the format-neutral reading interface, the twin of ContentWriter. Pushes and pops must
/// nest and repeat the same name, and reads go to whatever group is currently pushed. A value that
/// is missing gives the default passed in.
/// </summary>
public abstract class ContentReader : IContentReader {

    /// <summary>
    /// The groups written between one BeginSet and EndSet, enumerated in the order they were written.
    /// </summary>
    public abstract class Set : IEnumerable {
        public abstract int count { get; }

        public abstract IEnumerator GetEnumerator();
    }

    /// <summary>
    /// One group of values, the part an IContentLoader loads itself from.
    /// </summary>
    public abstract class Group : IContentReader {
        public abstract string name { get; }

        public abstract Set ReadSet(string name, string filter);
        public abstract Group ReadGroup(string name);

        public abstract bool ReadBoolean(string name, bool defaultValue);
        public abstract float ReadFloat(string name, float defaultValue);
        public abstract int ReadInt(string name, int defaultValue);
        public abstract string ReadString(string name, string defaultValue);
        public abstract Color ReadColor(string name, Color defaultValue);
        public abstract Vector2 ReadVec2(string name, Vector2 defaultValue);
        public abstract Vector3 ReadVec3(string name, Vector3 defaultValue);
        public abstract Quaternion ReadQuaternion(string name, Quaternion defaultValue);
        public abstract Rect ReadRect(string name, Rect defaultValue);
        public abstract string ReadFilepath(string name);
    }

    public abstract void Open();
    public abstract void Close();

    public abstract Group PushGroup(string name);
    public abstract void PopGroup(string name);

    public abstract Set ReadSet(string name, string filter);
    public abstract Group ReadGroup(string name);

    public abstract bool ReadBoolean(string name, bool defaultValue);
    public abstract float ReadFloat(string name, float defaultValue);
    public abstract int ReadInt(string name, int defaultValue);
    public abstract string ReadString(string name, string defaultValue);
    public abstract Color ReadColor(string name, Color defaultValue);
    public abstract Vector2 ReadVec2(string name, Vector2 defaultValue);
    public abstract Vector3 ReadVec3(string name, Vector3 defaultValue);
    public abstract Quaternion ReadQuaternion(string name, Quaternion defaultValue);
    public abstract Rect ReadRect(string name, Rect defaultValue);
    public abstract string ReadFilepath(string name);
}
