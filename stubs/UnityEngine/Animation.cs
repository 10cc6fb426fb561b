// Stands in for the Unity engine: Animator (parameters and the states the host declares for it, as an
// animator controller would hold them), AnimatorStateInfo, and the legacy Animation, AnimationState,
// AnimationClip and AnimationEvent.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int tagHash, float normalizedTime) : this()
        {
            this.tagHash = tagHash;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Time in the state over its length: 0 at entry, 1 at its end, more as it goes on.</summary>
        public float normalizedTime { get; private set; }
        public int tagHash { get; private set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>A state the host declared: current while its bool parameter holds.</summary>
        internal sealed class State
        {
            internal int tagHash;
            internal int boolParameter;
            internal float length;
        }

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> _trueSince = new Dictionary<int, float>();
        internal List<State> _states = new List<State>();

        /// <summary>A fixed hash of the name (FNV-1a), the same in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked {
                uint hash = 2166136261;
                foreach (char c in name) {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetFloat(int id, float value) { _floats[id] = value; }

        public float GetFloat(int id)
        {
            float value;
            return _floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetBool(int id, bool value)
        {
            if (value && !GetBool(id)) {
                _trueSince[id] = Time.time;
            }
            _bools[id] = value;
        }

        public bool GetBool(int id)
        {
            bool value;
            return _bools.TryGetValue(id, out value) && value;
        }

        /// <summary>The first declared state whose bool holds, timed from when the bool was set; else a state with no tag at time 0.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            foreach (State state in _states) {
                if (GetBool(state.boolParameter)) {
                    float elapsed = Time.time - _trueSince[state.boolParameter];
                    return new AnimatorStateInfo(state.tagHash, state.length > 0f ? elapsed / state.length : 1f);
                }
            }
            return new AnimatorStateInfo(0, 0f);
        }

        internal void AddState(string tag, string boolParameter, float length)
        {
            _states.Add(new State { tagHash = StringToHash(tag), boolParameter = StringToHash(boolParameter), length = length });
        }
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        /// <summary>In seconds.</summary>
        public float length { get; internal set; }

        public void AddEvent(AnimationEvent evt) { _events.Add(evt); }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationState
    {
        internal AnimationClip _clip;
        internal float _startTime;

        /// <summary>Time played over the clip's length.</summary>
        public float normalizedTime
        {
            get { return _clip.length > 0f ? (Time.time - _startTime) / _clip.length : 1f; }
            set { _startTime = Time.time - value * _clip.length; }
        }
    }

    /// <summary>Legacy animation: clips by name; a played clip runs once over its length.</summary>
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private string _playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            _states[newName] = new AnimationState { _clip = clip };
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) {
                return false;
            }
            state._startTime = Time.time;
            _playing = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return _playing == name && isLive && this[name].normalizedTime <= 1f;
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return _states.TryGetValue(name, out state) ? state : null;
            }
        }
    }
}
