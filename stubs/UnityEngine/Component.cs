// Stands in for the Unity engine: Component, Behaviour and MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _started;
        internal bool _enableSent;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        /// <summary>In the scene, on an active object and (for a Behaviour) enabled.</summary>
        internal bool isLive
        {
            get { return !_destroyed && _gameObject.inScene && _gameObject.activeInHierarchy && (!(this is Behaviour b) || b._enabled); }
        }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }
        public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }

        /// <summary>
        /// In current Unity these shortcut properties are marked obsolete as errors, so they cannot
        /// be used; this stub still resolves each one through GetComponent on the game object.
        /// </summary>
        public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
        public Collider collider { get { return _gameObject.collider; } }
        public AudioSource audio { get { return _gameObject.audio; } }
        public Light light { get { return _gameObject.light; } }
        public Renderer renderer { get { return _gameObject.renderer; } }
        public Camera camera { get { return _gameObject.camera; } }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>A disabled behaviour gets no Update; changing it sends OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) {
                    return;
                }
                _enabled = value;
                Host.RefreshComponent(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; the loop resumes it at the point its yield names.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Host.StartCoroutine(co);
            return co;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _done;
        internal object _wait;
        internal int _waitFrame;
        internal double _resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
