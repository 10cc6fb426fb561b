// Stands in for the Unity engine: the host's side of physics, audio, animation and GUI (clicks, clips,
// animator states) and their part of Host.Reset.
namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>GUI.Button with this label returns true in the next OnGUI pass.</summary>
        public static void Click(string label) { GUI.Click(label); }

        /// <summary>An audio clip with that name, lasting length seconds.</summary>
        public static AudioClip CreateClip(string name, float length) { return new AudioClip(name, length); }

        /// <summary>
        /// Declares a state of the animator's controller: it has that tag and is current while the bool
        /// parameter is true; its normalizedTime runs from 0 over length seconds.
        /// </summary>
        public static void AddAnimatorState(Animator animator, string tag, string boolParameter, float length)
        {
            animator.AddState(tag, boolParameter, length);
        }

        static partial void ResetPhysics()
        {
            Physics.Reset();
            GUI.Reset();
        }
    }
}
