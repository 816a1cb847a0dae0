// Stand-in for the Unity engine (not the engine itself): the root of engine objects, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A GameObject (or a component's GameObject) is cloned with its hierarchy: see CloneTree and CopyValue.
        public static T Instantiate<T>(T original) where T : Object
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            if (sourceObject == null && original is Component)
            {
                sourceObject = ((Component)(Object)original).gameObject;
            }
            if (sourceObject == null)
            {
                // Objects that are neither GameObjects nor components get a shallow field copy
                // that keeps the original's name. Unity instead copies them through serialization
                // and appends "(Clone)" to the name.
                return (T)original.MemberwiseClone();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var sources = new List<Component>();
            GameObject clone = CloneTree(sourceObject, map, sources);
            clone.name = sourceObject.name + "(Clone)";
            foreach (Component source in sources)
            {
                CopyFields(source, (Component)map[source], map);
            }
            // At the root, with the original's world position and rotation.
            clone.transform.localPosition = sourceObject.transform.position;
            clone.transform.localRotation = sourceObject.transform.rotation;
            EngineHost.roots.Add(clone);
            if (clone.activeSelf)
            {
                EngineHost.ActiveChanged(clone, false);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> sources)
        {
            var clone = new GameObject(source.name, false);
            clone.tag = source.tag;
            clone.selfActive = source.activeSelf;
            map[source] = clone;
            Transform from = source.transform;
            if (from is RectTransform)
            {
                clone.MakeRect().sizeDelta = ((RectTransform)from).sizeDelta;
            }
            Transform to = clone.transform;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScl = from.localScl;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                clone.components.Add(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in from.children)
            {
                Transform childClone = CloneTree(child.gameObject, map, sources).transform;
                childClone.parentTr = to;
                to.children.Add(childClone);
            }
            return clone;
        }

        static void CopyFields(Component source, Component target, Dictionary<object, object> map)
        {
            // Every instance field declared below the engine base classes is copied, private and
            // non-serialized ones included. Unity copies only serialized fields and leaves the
            // rest at their initial values.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
            if (source is Behaviour)
            {
                ((Behaviour)target).enabledFlag = ((Behaviour)source).enabledFlag;
            }
        }

        // References into the copied hierarchy point at the copies; lists and arrays are new collections with the
        // same mapping; a UnityEvent is fresh (runtime listeners are not copied); anything else is copied as it is.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            // Unity keeps a UnityEvent's persistent (serialized) listeners on the copy. Here a new
            // instance is built, with nothing carried over from the original.
            if (value is Events.UnityEventBase)
            {
                return Activator.CreateInstance(value.GetType());
            }
            Type type = value.GetType();
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                var array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(MapReference(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    copy.Add(MapReference(element, map));
                }
                return copy;
            }
            // Other values, including instances of plain serializable classes, are shared with the
            // original. Unity instead gives the clone its own deep copies of serializable class
            // fields.
            return value;
        }

        static object MapReference(object value, Dictionary<object, object> map)
        {
            object mapped;
            return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
        }

        // Deferred to the end of the frame (EngineHost.Step).
        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.destroyed)
            {
                EngineHost.destroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keepOnLoad = true;
        }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
