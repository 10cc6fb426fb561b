// Stands in for the Unity engine: Object (names, instance ids, Destroy, Instantiate, the destroyed-equals-null rule).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8
    }

    public class Object
    {
        private static int s_nextId;
        private readonly int _instanceId = ++s_nextId;
        private string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _instanceId; }

        /// <summary>False for null and for a destroyed object, as in Unity.</summary>
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return _instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys the object at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) {
                Host.ScheduleDestroy(obj, t);
            }
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, position, rotation);
        }

        /// <summary>The components (or GameObjects) of that type on the active objects of the scene.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Host.s_gameObjects) {
                if (!go.inScene || !go.activeInHierarchy) {
                    continue;
                }
                if (type.IsInstanceOfType(go)) {
                    found.Add(go);
                }
                foreach (Component c in go._components) {
                    if (type.IsInstanceOfType(c)) {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) {
                result.SetValue(found[i], i);
            }
            return result as Object[] ?? found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            return all.Length > 0 ? (T)all[0] : null;
        }
    }
}
