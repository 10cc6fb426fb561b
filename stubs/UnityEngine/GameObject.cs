// Stands in for the Unity engine: GameObject (components, tags, layers, activation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isPrefab;
        private string _tag = "Untagged";
        private int _layer;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.s_gameObjects.Add(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }

        public string tag
        {
            get { return _tag; }
            set
            {
                Host.CheckTag(value);
                _tag = value;
            }
        }

        public int layer
        {
            get { return _layer; }
            set
            {
                if (value < 0 || value > 31) {
                    throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                }
                _layer = value;
            }
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform._parent;
                return _activeSelf && (parent == null || parent._gameObject.activeInHierarchy);
            }
        }

        /// <summary>True when the object takes part in the loop: not destroyed and not under a prefab.</summary>
        internal bool inScene
        {
            get { return !_destroyed && !transform.root._gameObject._isPrefab; }
        }

        public bool CompareTag(string tag)
        {
            Host.CheckTag(tag);
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) {
                return;
            }
            _activeSelf = value;
            Host.Refresh(this);
        }

        #region Components
        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            Host.s_components.Add(component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the component (and those it requires); Awake and OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach (Type needed in require.types) {
                    if (needed != null && GetComponent(needed) == null) {
                        AddComponent(needed);
                    }
                }
            }
            if (componentType == typeof(Transform)) {
                return transform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Cloner.FillSerialized(component);
            Attach(component);
            Host.RefreshComponent(component);
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) {
                if (!c._destroyed && type.IsInstanceOfType(c)) {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component c in _components) {
                if (!c._destroyed && c is T t) {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>The first component of that type on this or an active child object, depth first.</summary>
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null) {
                return own;
            }
            foreach (Transform child in transform._children) {
                Component found = child._gameObject.GetComponentInChildren(type);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy) {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform._children) {
                child._gameObject.CollectInChildren(found, includeInactive);
            }
        }

        /// <summary>
        /// Unity marks these shortcut properties obsolete as errors; here each one returns the
        /// first live component of that type.
        /// </summary>
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        #endregion

        #region Finding
        /// <summary>The first active object of the scene with that tag.</summary>
        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            Host.CheckTag(tag);
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Host.s_gameObjects) {
                if (go._tag == tag && go.inScene && go.activeInHierarchy) {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
        #endregion

        /// <summary>
        /// Calls the method by name (any access), with or without that one argument, on each of the
        /// object's MonoBehaviours, as the engine sends its messages.
        /// </summary>
        internal void SendEngineMessage(string method, object arg)
        {
            foreach (Component c in _components.ToArray()) {
                if (c is MonoBehaviour && !c._destroyed) {
                    Host.Send(c, method, arg);
                }
            }
        }
    }
}
