// Stand-in for the game engine's GameObject: components (with [RequireComponent]), activation,
// tags, layers and the searches the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;
        private bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.Attach(this);
            this.components.Add(transform);
            EngineLoop.gameObjects.Add(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineLoop.PropagateActivation(this, !was);
        }

        internal void SetActiveSilently(bool value) { active = value; }

        internal void ReplaceTransform(Transform replacement)
        {
            replacement.Attach(this);
            replacement.CopyLocal(transform);
            var parent = transform.parent;
            foreach (var child in transform.children.ToArray()) child.SetParent(replacement, false);
            transform.SetParent(null, false);
            components[components.IndexOf(transform)] = replacement;
            transform.destroyed = true;
            transform = replacement;
            if (parent != null) replacement.SetParent(parent, false);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A tag that is not defined just gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineLoop.gameObjects.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.tag == tag);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds first what [RequireComponent] asks and is not there; an abstract type is only looked for.</summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.Types)
                {
                    if (required == null || GetComponent(required) != null) continue;
                    if (required.IsAbstract || required == typeof(Transform)) continue;
                    AddComponent(required);
                }
            }
            return AddComponentInternal(type);
        }

        internal Component AddComponentInternal(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException($"Cannot add abstract component {type.Name} to {name}");
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Copier.InitSerialized(component, typeof(Component));
            components.Add(component);
            component.OnAdded();
            if (component is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
                if (activeInHierarchy) EngineLoop.Activate(mb);
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            (T)(object)FindInChildren(typeof(T), includeInactive);

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var found = GetComponent(type);
            if (found != null) return found;
            foreach (var child in transform.children.ToArray())
            {
                found = child.gameObject.FindInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }
    }
}
