// Stands in for the Unity engine: Time (advanced by Host.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        internal static double s_fixedTime;
        internal static float s_deltaTime;
        internal static int s_frameCount;
        internal static bool s_inFixedStep;

        /// <summary>The start of this frame, or of this fixed step inside FixedUpdate.</summary>
        public static float time { get { return (float)(s_inFixedStep ? s_fixedTime : s_time); } }
        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float fixedTime { get { return (float)s_fixedTime; } }
        public static int frameCount { get { return s_frameCount; } }
    }
}
