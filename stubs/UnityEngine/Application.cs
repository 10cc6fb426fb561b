// Stands in for the Unity engine: Application and Screen.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static int loadedLevel { get; internal set; }

        /// <summary>At the end of this frame the scene's objects go and the host's builder for that index runs.</summary>
        public static void LoadLevel(int index) { Host.s_pendingLevel = index; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static bool lockCursor { get; set; }
    }
}
