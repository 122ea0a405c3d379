// Stand-in for Unity's Transform: a hierarchy with translation, scale and stored rotation
// values (no rotation maths: world position is the parents' positions plus the local one).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self,
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTrans;
        internal List<Transform> children = new List<Transform>();
        Vector3 localEuler;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTrans; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTrans == null ? this : parentTrans.root; }
        }

        void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            SetParentLocal(p);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        internal void SetParentLocal(Transform p)
        {
            if (parentTrans != null)
            {
                parentTrans.children.Remove(this);
            }
            parentTrans = p;
            if (p != null)
            {
                p.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Parent scale is ignored as well: the parent's position is simply added, unlike
            // Unity, where a parent's scale and rotation transform the child's offset.
            get { return parentTrans == null ? localPosition : parentTrans.position + localPosition; }
            set { localPosition = parentTrans == null ? value : value - parentTrans.position; }
        }

        public Vector3 localEulerAngles
        {
            get { return localEuler; }
            // Only the stored angles change here; localRotation keeps its old value, unlike Unity,
            // where setting localEulerAngles also sets localRotation.
            set { localEuler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        public void Translate(Vector3 translation)
        {
            localPosition += translation;
        }

        // Without rotation maths, a world-space step is the same as a local one.
        public void Translate(Vector3 translation, Space relativeTo)
        {
            Translate(translation);
        }

        public Matrix4x4 worldToLocalMatrix
        {
            // Only the inverse translation is built, unlike Unity, whose matrix also undoes the
            // hierarchy's rotation and scale.
            get { return Matrix4x4.Translate(position * -1f); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Finds a descendant by a path of child names such as "a/b".
        /// </summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObject.name == part && !c.gameObject.destroyed)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        [System.Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }
}
