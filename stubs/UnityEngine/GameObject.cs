// Stand-in for the Unity engine (not the engine itself): game objects, their components, tags and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform tr;
        internal List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool keepOnLoad;
        string objectTag = "Untagged";

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] componentTypes) : this(name, true)
        {
            foreach (Type type in componentTypes)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool atSceneRoot)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (atSceneRoot)
            {
                EngineHost.roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings; Unity
        /// reports an error when a tag not defined in its tag manager is set or compared.
        /// </summary>
        public string tag
        {
            get { return objectTag; }
            set { objectTag = value; }
        }

        public bool CompareTag(string tag)
        {
            return objectTag == tag;
        }

        public bool activeSelf
        {
            get { return selfActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parentTr)
                {
                    if (!t.go.selfActive)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // OnEnable/OnDisable run synchronously, after the flag has changed.
        public void SetActive(bool value)
        {
            if (selfActive == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            selfActive = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // On an object that is active in the hierarchy a MonoBehaviour gets Awake and OnEnable at once.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return tr;
            }
            if (componentType == typeof(RectTransform))
            {
                return MakeRect();
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.go = this;
            components.Add(component);
            if (component is MonoBehaviour)
            {
                EngineHost.Added((MonoBehaviour)component);
            }
            return component;
        }

        // The object's Transform becomes a RectTransform in place (same parent, sibling index, children, values).
        internal RectTransform MakeRect()
        {
            if (tr is RectTransform)
            {
                return (RectTransform)tr;
            }
            var rect = new RectTransform();
            rect.go = this;
            rect.parentTr = tr.parentTr;
            rect.children = tr.children;
            rect.localPos = tr.localPos;
            rect.localRot = tr.localRot;
            rect.localScl = tr.localScl;
            foreach (Transform child in rect.children)
            {
                child.parentTr = rect;
            }
            if (rect.parentTr != null)
            {
                List<Transform> siblings = rect.parentTr.children;
                siblings[siblings.IndexOf(tr)] = rect;
            }
            tr.destroyed = true;
            components[0] = rect;
            tr = rect;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // Host side (pointer events go to every handler on the object).
        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        // The object itself first, even when it is inactive, then the active descendants depth-first.
        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            return own != null ? own : FindInActiveChildren<T>(this);
        }

        static T FindInActiveChildren<T>(GameObject g)
        {
            foreach (Transform child in g.tr.children)
            {
                if (!child.go.activeInHierarchy)
                {
                    continue;
                }
                T found = child.go.GetComponent<T>();
                if (found == null)
                {
                    found = FindInActiveChildren<T>(child.go);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        // The object itself and its active descendants.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            found.AddRange(GetComponents<T>());
            CollectActiveChildren(this, found);
            return found.ToArray();
        }

        static void CollectActiveChildren<T>(GameObject g, List<T> found)
        {
            foreach (Transform child in g.tr.children)
            {
                if (child.go.activeInHierarchy)
                {
                    found.AddRange(child.go.GetComponents<T>());
                    CollectActiveChildren(child.go, found);
                }
            }
        }

        // Active scene objects only (the prefab holder is no scene root).
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws an
            // exception for it.
            foreach (GameObject root in EngineHost.roots)
            {
                GameObject found = FindTagged(root, tag);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        static GameObject FindTagged(GameObject g, string tag)
        {
            if (!g.selfActive)
            {
                return null;
            }
            if (g.objectTag == tag)
            {
                return g;
            }
            foreach (Transform child in g.tr.children)
            {
                GameObject found = FindTagged(child.go, tag);
                if ((object)found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // The MonoBehaviours of the object and its descendants, depth-first, in component order.
        internal void CollectBehaviours(List<MonoBehaviour> list)
        {
            foreach (Component c in components)
            {
                if (c is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in tr.children)
            {
                child.go.CollectBehaviours(list);
            }
        }
    }
}
