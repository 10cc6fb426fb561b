using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Interface for content reader
/// </summary>
public interface IContentReader
{
    /// <summary>
    /// Read a bool value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    bool ReadBoolean(string name, bool defaultValue);

    /// <summary>
    /// Read a float value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    float ReadFloat(string name, float defaultValue);


    /// <summary>
    /// Read an integer value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    int ReadInt(string name, int defaultValue);


    /// <summary>
    /// Read a string value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    string ReadString(string name, string defaultValue);


    /// <summary>
    /// Read a color value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    Color ReadColor(string name, Color defaultValue);


    /// <summary>
    /// Read a vector2 value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    Vector2 ReadVec2(string name, Vector2 defaultValue);


    /// <summary>
    /// Read a vector3 value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    Vector3 ReadVec3(string name, Vector3 defaultValue);


    /// <summary>
    /// Read a Quaternion value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    Quaternion ReadQuaternion(string name, Quaternion defaultValue);


    /// <summary>
    /// Read a rect value from xml
    /// </summary>
    /// <param name="name"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    Rect ReadRect(string name, Rect defaultValue);


    /// <summary>
    /// Read a filepath from xml
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    string ReadFilepath(string name);
}
