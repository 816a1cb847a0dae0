// Stand-in for the Unity engine (not the engine itself): the hierarchy, local and world placement, UI rects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTr;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot;
        internal Vector3 localScl;

        internal Transform()
        {
            localPos = new Vector3(0f, 0f, 0f);
            localRot = Quaternion.identity;
            localScl = new Vector3(1f, 1f, 1f);
        }

        public Transform parent
        {
            get { return parentTr; }
        }

        // Sibling order, inactive children included.
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                // Unity throws UnityException with this message; this stub throws
                // IndexOutOfRangeException instead.
                throw new IndexOutOfRangeException("Transform child out of bounds");
            }
            return children[index];
        }

        // A direct child by name, active or not.
        public Transform Find(string name)
        {
            foreach (Transform child in children)
            {
                // Only an exact name among direct children matches here, while Unity's Find also
                // takes a path such as "a/b" and walks it down the hierarchy.
                if (child.go.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTr != null)
            {
                MoveInList(parentTr.children, this, index);
            }
            else if (EngineHost.roots.Contains(go))
            {
                MoveInList(EngineHost.roots, go, index);
            }
        }

        static void MoveInList<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
        }

        // Keeps the world position, rotation and scale.
        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // With false the local position, rotation and scale are kept. The new child is the last sibling.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentTr))
            {
                return;
            }
            bool was = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (parentTr != null)
            {
                parentTr.children.Remove(this);
            }
            else
            {
                EngineHost.roots.Remove(go);
            }
            parentTr = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                EngineHost.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScl = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            EngineHost.ActiveChanged(go, was);
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        // World values compose through the parent chain (scale, then rotation, then translation per level).
        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.LocalToWorld(localPos); }
            set { localPos = parentTr == null ? value : parentTr.WorldToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
            set { localRot = parentTr == null ? value : Conjugate(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        Vector3 LocalToWorld(Vector3 point)
        {
            for (Transform t = this; t != null; t = t.parentTr)
            {
                point = t.localRot * Multiply(t.localScl, point) + t.localPos;
            }
            return point;
        }

        Vector3 WorldToLocal(Vector3 point)
        {
            if (parentTr != null)
            {
                point = parentTr.WorldToLocal(point);
            }
            Vector3 offset = new Vector3(point.x - localPos.x, point.y - localPos.y, point.z - localPos.z);
            return Divide(Conjugate(localRot) * offset, localScl);
        }

        // The product of the scales up the chain (used by RectTransformUtility; rotation is not folded in).
        public Vector3 lossyScale
        {
            get
            {
                Vector3 scale = localScl;
                for (Transform t = parentTr; t != null; t = t.parentTr)
                {
                    scale = Multiply(scale, t.localScl);
                }
                return scale;
            }
        }

        static Quaternion Conjugate(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    // UI world units are screen pixels. The anchors are taken at the parent's reference point, so the anchored
    // position is the local position.
    public sealed class RectTransform : Transform
    {
        Vector2 size;

        internal RectTransform()
        {
        }

        /// <summary>
        /// Both anchored positions are read-only in this stub, whereas Unity lets them be set as
        /// well.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPos; }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }
    }
}
