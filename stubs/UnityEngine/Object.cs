// Stand-in for the game engine's object model (UnityEngine.Object, ScriptableObject): names,
// destroyed-equals-null, Instantiate with its hierarchy copy, Destroy and the object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private string objectName;

        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public HideFlags hideFlags { get; set; }

        private static bool IsNull(Object o) => o is null || o.destroyed;

        /// <summary>A destroyed object is equal to null, as the engine reports it.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other is null) return destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            Clone(original, parent, instantiateInWorldSpace, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, false, position, rotation);

        /// <summary>Deferred to the end of the frame, or to t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj is null) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null) return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A GameObject that is not a root is kept here by marking its root, so its whole
            // hierarchy is kept. Unity instead logs a warning and keeps nothing when
            // DontDestroyOnLoad is given a child GameObject or a component on one.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();

        /// <summary>Objects of that type on active game objects, in creation order.</summary>
        private static IEnumerable<Object> Find(Type type)
        {
            foreach (var go in EngineLoop.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        private static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
            where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                var assetMap = new Dictionary<Object, Object> { [original] = asset };
                Copier.CopyFields(original, asset, assetMap, typeof(Object));
                asset.name = original.name + "(Clone)";
                return (T)asset;
            }

            var map = new Dictionary<Object, Object>();
            EngineLoop.BeginBatch();
            GameObject copy;
            try
            {
                copy = Copier.CopyHierarchy(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component c && !(c is Transform))
                        Copier.CopyFields(c, pair.Value, map, typeof(Component));
                }
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                EngineLoop.EndBatch();
            }
            return (T)map[original];
        }
    }

    /// <summary>Copies what the engine serializes: public or [SerializeField] fields.</summary>
    internal static class Copier
    {
        private static readonly object Skip = new object();

        internal static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            copy.transform.CopyLocal(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = copy.AddComponentInternal(c.GetType());
            }
            foreach (var child in source.transform.children.ToArray())
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type stopAt)
        {
            for (var t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    var value = CloneValue(f.GetValue(from), map);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        /// <summary>
        /// Fills null serialized fields as the engine's serializer does: strings empty, arrays and
        /// lists empty, serializable classes new.
        /// </summary>
        internal static void InitSerialized(object obj, Type stopAt, int depth = 0)
        {
            for (var t = obj.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(obj) != null) continue;
                    var type = f.FieldType;
                    object value = null;
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (depth < 7 && type.IsClass && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract &&
                             type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
                    {
                        // Nested serializable classes are filled only while depth is below 7.
                        // Unity's serializer goes down to a depth limit of 10.
                        value = Activator.CreateInstance(type, true);
                        InitSerialized(value, typeof(object), depth + 1);
                    }
                    if (value != null) f.SetValue(obj, value);
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            // A null serialized field stays null in the copy. Unity rebuilds a clone through its
            // serializer, which gives null strings, arrays, lists and serializable class fields
            // empty or new values.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    var v = CloneValue(array.GetValue(i), map);
                    copy.SetValue(v == Skip ? null : v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    var v = CloneValue(item, map);
                    list.Add(v == Skip ? null : v);
                }
                return list;
            }
            if (value is UnityEventBase unityEvent) return unityEvent.CloneFor(map);
            if (type.Assembly == typeof(object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false)) return Skip;
            if (type.IsValueType) return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map, typeof(object));
            return instance;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable is called on the new instance. Unity's
            // ScriptableObject.CreateInstance calls both.
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Copier.InitSerialized(so, typeof(ScriptableObject));
            // The stub names the instance after its type. Unity leaves the name of a created
            // ScriptableObject empty.
            so.name = typeof(T).Name;
            return so;
        }
    }
}
