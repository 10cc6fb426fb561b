// Stands in for the Unity engine: Animator, Animation and their parts (bare declarations; the physics part fills them).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public int tagHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public float GetFloat(int id) { return 0f; }
        public void SetBool(int id, bool value) { }
        public void SetFloat(int id, float value) { }
    }

    public class AnimationState
    {
        public float normalizedTime { get; set; }
    }

    public class Animation : Behaviour
    {
        public bool IsPlaying(string name) { return false; }
        public AnimationState this[string name] { get { return null; } }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        public void AddEvent(AnimationEvent evt) { }
    }
}
