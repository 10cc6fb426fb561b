/*
 * Defines the abstract output side of a content format: a subclass opens a target, nests named
 * sets and groups with matching Begin/End calls, writes named typed values into the innermost open
 * one, then closes. Only the file path is kept here; it is fixed at construction and read back
 * through Filepath.
 */
using UnityEngine;

public abstract class ContentWriter {
    private string _filepath;

    public abstract void Open();
    public abstract void Close();

    public abstract void BeginSet(string name);
    public abstract void EndSet(string name);

    public abstract void BeginGroup(string name);
    public abstract void EndGroup(string name);

    public abstract void WriteBoolean(string name, bool value);
    public abstract void WriteFloat(string name, float value);
    public abstract void WriteInt(string name, int value);
    public abstract void WriteString(string name, string value);
    public abstract void WriteColor(string name, Color color);
    public abstract void WriteVec2(string name, Vector2 value);
    public abstract void WriteVec3(string name, Vector3 value);
    public abstract void WriteQuaternion(string name, Quaternion value);
    public abstract void WriteRect(string name, Rect value);
    public abstract void WriteFilepath(string name, string filepath);

    public ContentWriter(string filepath) { _filepath = filepath; }

    public string Filepath { get { return _filepath; } }
}
