// Stands in for the Unity engine: GUI (buttons clicked by the host; nothing is drawn), GUIElement,
// GUIText and TextMesh (which hold the text that would be on screen), Texture and Texture2D.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public static class GUI
    {
        private static HashSet<string> s_clicked = new HashSet<string>();
        private static HashSet<string> s_pass = new HashSet<string>();
        private static int s_passFrame = -1;

        /// <summary>True in the first OnGUI pass after the host clicked a button with this label.</summary>
        public static bool Button(Rect position, string text)
        {
            if (Time.frameCount != s_passFrame) {
                s_passFrame = Time.frameCount;
                s_pass = s_clicked;
                s_clicked = new HashSet<string>();
            }
            return s_pass.Contains(text);
        }

        public static void DrawTexture(Rect position, Texture image) { }

        internal static void Click(string label) { s_clicked.Add(label); }

        internal static void Reset()
        {
            s_clicked = new HashSet<string>();
            s_pass = new HashSet<string>();
            s_passFrame = -1;
        }
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
