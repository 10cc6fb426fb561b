// Stands in for the Unity engine: Debug (logs to the console and Host.Logs), Gizmos and GL (draw nothing).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Unity logs warnings, errors and exceptions at their own log level and leaves the text
        /// unchanged; this stub marks the level only by putting a prefix into the logged string.
        /// </summary>
        public static void LogWarning(object message) { Host.Log("Warning: " + message); }
        public static void LogError(object message) { Host.Log("Error: " + message); }
        public static void LogException(Exception exception) { Host.Log("Exception: " + exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void MultMatrix(Matrix4x4 mat) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
    }
}
