// Stands in for the Unity engine: the serialization rules behind Instantiate and a component's
// serialized defaults (public and [SerializeField] fields; [Serializable] objects and arrays copied).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 7;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Copies a GameObject (or a component's GameObject) with its children into the scene.</summary>
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) {
                // Only GameObjects and components are copied here; where this throws, Unity's
                // Instantiate also copies other objects, such as ScriptableObjects and materials.
                throw new ArgumentException("Instantiate copies GameObjects and components only.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneHierarchy(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component) {
                    CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            Host.Refresh(root);
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            clone._activeSelf = source._activeSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            map[source.transform] = clone.transform;
            if (parent != null) {
                clone.transform._parent = parent;
                parent._children.Add(clone.transform);
            }
            foreach (Component c in source._components) {
                if (!(c is Transform) && !c._destroyed) {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform._children) {
                CloneHierarchy(child._gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Transform) {
                Transform from = (Transform)source, to = (Transform)copy;
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
                to.localScale = from.localScale;
                return;
            }
            if (source is Behaviour) {
                ((Behaviour)copy)._enabled = ((Behaviour)source)._enabled;
            }
            copy.hideFlags = source.hideFlags;
            bool engineType = IsEngineType(source.GetType());
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (engineType ? !f.IsInitOnly : IsSerialized(f)) {
                        f.SetValue(copy, CopyValue(f.GetValue(source), map, 0, engineType));
                    }
                }
            }
        }

        private static bool IsEngineType(Type type) { return type.Assembly == typeof(Object).Assembly; }

        /// <summary>Public or [SerializeField], not static, readonly or [NonSerialized], of a type the engine stores.</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsArray) {
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) {
                return true;
            }
            if (IsEngineType(type)) {
                return type.IsValueType;
            }
            return IsSerializableObject(type);
        }

        private static bool IsSerializableObject(Type type)
        {
            return type.IsSerializable && !type.IsAbstract && !type.IsInterface && !type.IsGenericType
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly;
        }

        /// <summary>Engine objects keep their reference (to the copy when it is in the copied hierarchy); the rest is copied.</summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool engineType)
        {
            // A null string, array, list or [Serializable] object stays null in the copy. Unity's
            // serializer would instead give an empty string, an empty array or list, or a new
            // instance.
            if (value == null) {
                return null;
            }
            Object obj = value as Object;
            if (obj != null) {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsArray) {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) {
                    copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1, engineType), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) {
                    copy.Add(CopyValue(item, map, depth + 1, engineType));
                }
                return copy;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || IsEngineType(type) || engineType || depth >= MaxDepth) {
                return value;
            }
            if (!IsSerializableObject(type)) {
                return value;
            }
            // The copy is built from the value's runtime type, so a derived instance keeps its
            // derived fields. Unity instead stores a plain [Serializable] field as its declared
            // type and drops the derived data.
            object result = Create(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (IsSerialized(f)) {
                        f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1, false));
                    }
                }
            }
            return result;
        }

        private static object Create(Type type)
        {
            return type.IsValueType || type.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// A scene's serialized data never holds null strings, arrays, lists or [Serializable] objects: fills
        /// those of a new project component as its scene data would.
        /// </summary>
        internal static void FillSerialized(Component component)
        {
            if (!IsEngineType(component.GetType())) {
                Fill(component, component.GetType(), 0);
            }
        }

        private static void Fill(object target, Type type, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Fields)) {
                    if (!IsSerialized(f) || f.GetValue(target) != null || f.FieldType.IsValueType) {
                        continue;
                    }
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) {
                        f.SetValue(target, "");
                    } else if (ft.IsArray) {
                        f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    } else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
                        f.SetValue(target, Activator.CreateInstance(ft));
                    } else if (depth < MaxDepth && IsSerializableObject(ft)) {
                        object value = Create(ft);
                        Fill(value, ft, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }
    }
}
