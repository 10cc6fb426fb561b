// Stands in for the Unity engine: GUI, GUIText, TextMesh and textures (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public Color color { get; set; } = Color.white;
        public string text { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }
}
