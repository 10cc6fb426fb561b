// Stands in for the Unity engine: the host's side of it, which runs the frame loop that the
// engine's player would run, and lets a test or start program build scenes and feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene: frames, messages, coroutines, destruction, scene loading and input.
    /// Objects created inside a scene builder get Awake/OnEnable once the builder returns, as a scene load
    /// does; objects created elsewhere get them at once. To set fields before Awake outside a builder, build
    /// under an inactive object or a prefab.
    /// </summary>
    public static partial class Host
    {
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        private static readonly HashSet<string> s_tags = new HashSet<string>();
        internal static string[] s_layers = new string[32];
        internal static int s_pendingLevel = -1;
        private static int s_deferAwake;

        /// <summary>Every Debug.Log / LogWarning ("Warning: ") / LogError ("Error: ") / print line of this run.</summary>
        public static readonly List<string> Logs = new List<string>();

        static Host()
        {
            Reset();
        }

        #region Setup
        /// <summary>Drops everything: objects, time, input, scenes, tags, layers and the other parts' state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_gameObjects) {
                go._destroyed = true;
            }
            foreach (Component c in s_components) {
                c._destroyed = true;
            }
            s_gameObjects.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            s_scenes.Clear();
            s_pendingLevel = -1;
            s_deferAwake = 0;
            Time.s_time = Time.s_fixedTime = 0;
            Time.s_deltaTime = 0f;
            Time.s_frameCount = 0;
            Time.s_inFixedStep = false;
            Input.Reset();
            // Unity seeds Random differently at each start, while this stub seeds it with 0 on
            // every reset, so each run draws the same values unless Seed is called.
            Random.s_random = new System.Random(0);
            Logs.Clear();
            Screen.lockCursor = false;
            Application.targetFrameRate = -1;
            Application.loadedLevel = 0;
            s_tags.Clear();
            foreach (string tag in new[] { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" }) {
                s_tags.Add(tag);
            }
            s_layers = new string[32];
            s_layers[0] = "Default";
            s_layers[1] = "TransparentFX";
            s_layers[2] = "Ignore Raycast";
            s_layers[4] = "Water";
            ResetMouseEvents();
            ResetPhysics();
            ResetNetwork();
        }

        /// <summary>Implemented by the physics part (physics, audio, animation, GUI) in its own partial file.</summary>
        static partial void ResetPhysics();

        /// <summary>Implemented by the network part in its own partial file.</summary>
        static partial void ResetNetwork();

        public static void DefineLayer(int index, string name) { s_layers[index] = name; }
        public static void DefineTag(string tag) { s_tags.Add(tag); }

        internal static void CheckTag(string tag)
        {
            if (!s_tags.Contains(tag)) {
                throw new UnityException("Tag: " + tag + " is not defined.");
            }
        }

        public static void Seed(int seed) { Random.s_random = new System.Random(seed); }

        /// <summary>A GameObject out of the loop (it and everything under it); Instantiate copies it into the scene.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go._isPrefab = true;
            return go;
        }

        public static void RegisterScene(int index, Action build) { s_scenes[index] = build; }

        /// <summary>Destroys the scene's objects and runs the builder for that index now.</summary>
        public static void LoadScene(int index)
        {
            Action build;
            if (!s_scenes.TryGetValue(index, out build)) {
                throw new ArgumentException("No scene registered for index " + index);
            }
            foreach (GameObject go in s_gameObjects.ToArray()) {
                if (go.transform._parent == null && !go._destroyed) {
                    DestroyNow(go);
                }
            }
            s_pendingDestroy.Clear();
            Application.loadedLevel = index;
            s_deferAwake++;
            try {
                build();
            } finally {
                s_deferAwake--;
            }
            foreach (GameObject go in s_gameObjects.ToArray()) {
                if (go.transform._parent == null) {
                    Refresh(go);
                }
            }
            foreach (Component c in s_components.ToArray()) {
                if (c.isLive && c is MonoBehaviour) {
                    Send(c, "OnLevelWasLoaded", index);
                }
            }
        }
        #endregion

        #region Fields
        /// <summary>Sets a field by name (any access, searched up the base classes), as a scene file does.</summary>
        public static void SetField(Object target, string name, object value)
        {
            FieldInfo field = FindField(target.GetType(), name);
            if (value != null && !field.FieldType.IsInstanceOfType(value) && value is IConvertible) {
                value = field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
            }
            field.SetValue(target, value);
        }

        public static object GetField(Object target, string name) { return FindField(target.GetType(), name).GetValue(target); }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType) {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }
        #endregion

        #region Input
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) {
                Input.s_pending.Add(key);
            } else {
                Input.s_pending.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

        /// <summary>Adds to the Mouse X / Mouse Y axis values of the next frame.</summary>
        public static void MoveMouse(float dx, float dy) { Input.s_pendingMouse += new Vector2(dx, dy); }

        public static Vector3 mousePosition { get { return Input.s_mousePosition; } set { Input.s_mousePosition = value; } }
        #endregion

        #region Loop
        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            double end = Time.s_time + seconds - 1E-6;
            while (Time.s_time < end) {
                Step(deltaTime);
            }
        }

        /// <summary>
        /// One frame: Start for new behaviours, the fixed steps that are due (FixedUpdate, WaitForFixedUpdate,
        /// physics), mouse messages, Update, coroutines, LateUpdate, OnGUI, WaitForEndOfFrame, destruction,
        /// pending LoadLevel.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.s_frameCount++;
            Time.s_time += deltaTime;
            Time.s_deltaTime = deltaTime;
            Input.NextFrame();
            RunStarts();
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1E-6) {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                try {
                    Broadcast("FixedUpdate");
                    // Coroutines waiting on WaitForFixedUpdate resume here, before the physics
                    // step, whereas Unity resumes them after its physics step and its trigger and
                    // collision messages.
                    ResumeCoroutines(typeof(WaitForFixedUpdate));
                    Physics.Simulate();
                } finally {
                    Time.s_inFixedStep = false;
                }
            }
            RunStarts();
            SendMouseEvents();
            Broadcast("Update");
            ResumeCoroutines(null);
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            for (int i = 0; i < s_pendingDestroy.Count; i++) {
                if (s_pendingDestroy[i].Value <= Time.s_time + 1E-6) {
                    Object obj = s_pendingDestroy[i].Key;
                    s_pendingDestroy.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            if (s_pendingLevel >= 0) {
                int level = s_pendingLevel;
                s_pendingLevel = -1;
                LoadScene(level);
            }
        }

        private static void RunStarts()
        {
            foreach (Component c in s_components.ToArray()) {
                if (!c._started && c._awoken && c.isLive) {
                    c._started = true;
                    Send(c, "Start", null);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in s_components.ToArray()) {
                if (c._started && c.isLive) {
                    Send(c, message, null);
                }
            }
        }
        #endregion

        #region Messages
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        private static MethodInfo FindMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) {
                return found;
            }
            for (Type t = type; t != null && found == null && t != typeof(Component); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls the message by name on the component, with the argument when the method takes one.</summary>
        internal static void Send(Component target, string message, object arg)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null) {
                return;
            }
            object result;
            try {
                result = method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && target is MonoBehaviour) {
                ((MonoBehaviour)target).StartCoroutine(routine);
            }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the object's hierarchy as its state now asks.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go._components.ToArray()) {
                RefreshComponent(c);
            }
            foreach (Transform child in go.transform._children.ToArray()) {
                Refresh(child._gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            if (c._destroyed || s_deferAwake > 0 || !c._gameObject.inScene) {
                return;
            }
            if (!c._gameObject.activeInHierarchy) {
                StopCoroutines(c);
                if (c._enableSent) {
                    c._enableSent = false;
                    Send(c, "OnDisable", null);
                }
                return;
            }
            if (!c._awoken) {
                c._awoken = true;
                Send(c, "Awake", null);
                if (c._destroyed) {
                    return;
                }
            }
            bool enabled = !(c is Behaviour) || ((Behaviour)c)._enabled;
            if (enabled && !c._enableSent) {
                c._enableSent = true;
                Send(c, "OnEnable", null);
            } else if (!enabled && c._enableSent) {
                c._enableSent = false;
                Send(c, "OnDisable", null);
            }
        }
        #endregion

        #region Coroutines
        internal static void StartCoroutine(Coroutine co)
        {
            s_coroutines.Add(co);
            Advance(co);
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in s_coroutines) {
                if (co._owner == owner) {
                    co._done = true;
                }
            }
            s_coroutines.RemoveAll(co => co._done);
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try {
                more = co._routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (!more) {
                co._done = true;
                s_coroutines.Remove(co);
                return;
            }
            co._wait = co._routine.Current;
            co._waitFrame = Time.s_frameCount;
            WaitForSeconds seconds = co._wait as WaitForSeconds;
            co._resumeAt = seconds != null ? Time.s_time + seconds._seconds : 0;
        }

        /// <summary>Resumes the coroutines waiting on that kind (null: a frame, WaitForSeconds or another coroutine).</summary>
        private static void ResumeCoroutines(Type kind)
        {
            foreach (Coroutine co in s_coroutines.ToArray()) {
                if (co._done) {
                    continue;
                }
                if (co._owner._destroyed || !co._owner._gameObject.activeInHierarchy) {
                    co._done = true;
                    s_coroutines.Remove(co);
                    continue;
                }
                object wait = co._wait;
                bool due;
                if (wait is WaitForFixedUpdate || wait is WaitForEndOfFrame) {
                    due = wait.GetType() == kind;
                } else if (kind != null) {
                    due = false;
                } else if (wait is WaitForSeconds) {
                    due = Time.s_time >= co._resumeAt - 1E-6 && Time.s_frameCount > co._waitFrame;
                } else if (wait is Coroutine) {
                    due = ((Coroutine)wait)._done;
                } else {
                    due = Time.s_frameCount > co._waitFrame;
                }
                if (due) {
                    Advance(co);
                }
            }
        }
        #endregion

        #region Destruction
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay));
        }

        /// <summary>OnDisable and OnDestroy for the object (a GameObject with all under it), then it is gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null) {
                Transform parent = go.transform._parent;
                if (parent != null) {
                    parent._children.Remove(go.transform);
                }
                List<GameObject> all = new List<GameObject>();
                CollectHierarchy(go, all);
                foreach (GameObject g in all) {
                    foreach (Component c in g._components.ToArray()) {
                        Disable(c);
                    }
                }
                foreach (GameObject g in all) {
                    foreach (Component c in g._components.ToArray()) {
                        Remove(c);
                    }
                    g._destroyed = true;
                    s_gameObjects.Remove(g);
                }
            } else if (component != null) {
                if (component is Transform) {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                    return;
                }
                Disable(component);
                Remove(component);
                component._gameObject._components.Remove(component);
            } else {
                obj._destroyed = true;
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform._children) {
                CollectHierarchy(child._gameObject, all);
            }
        }

        private static void Disable(Component c)
        {
            StopCoroutines(c);
            if (c._enableSent) {
                c._enableSent = false;
                Send(c, "OnDisable", null);
            }
        }

        private static void Remove(Component c)
        {
            if (c._awoken) {
                Send(c, "OnDestroy", null);
            }
            c._destroyed = true;
            s_components.Remove(c);
        }
        #endregion

        internal static void Log(string line)
        {
            Logs.Add(line);
            Console.WriteLine(line);
        }
    }
}
