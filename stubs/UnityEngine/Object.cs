// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): plain C# objects that the frame loop in Engine.cs drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return this == (o as Object);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            if (comp != null)
            {
                GameObject go = (GameObject)Instantiate(comp.gameObject);
                return go.GetComponent(comp.GetType());
            }
            return original.CloneObject();
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // Unity applies this only to root objects or components on them, and warns
                // otherwise. Here a child object marks its whole root tree to be kept.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            owner.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so setting it calls neither OnEnable nor OnDisable, while Unity's
        /// enabled property triggers both.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && owner.activeInHierarchy; }
        }
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Unity logs an error and starts nothing when the object is inactive. This stub runs the
        /// routine whatever the owner's state.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.owner = this;
            co.stack.Push(routine);
            Engine.RunCoroutine(co);
            if (!co.done)
            {
                Engine.coroutines.Add(co);
            }
            return co;
        }

    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform trans;

        /// <summary>
        /// Any int is stored, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.loadingAsset;
            trans = new Transform();
            AttachComponent(trans);
            if (!isAsset)
            {
                Engine.allObjects.Add(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return trans; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || destroyed || isAsset)
                {
                    return false;
                }
                Transform p = trans.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Deactivating only clears the flag here, while Unity sends OnDisable to the enabled
        /// behaviours in the subtree.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (!was && activeInHierarchy)
            {
                foreach (GameObject go in Engine.Subtree(this))
                {
                    Engine.AwakeAll(go);
                }
            }
        }

        void AttachComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // As in Unity, an abstract type such as Collider2D is refused.
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add component of type " + type.Name + " because it is abstract.");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (activeInHierarchy)
            {
                Engine.AwakeOne(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Engine.Subtree(this))
            {
                // Each object is tested by its own flag only, so a child of an inactive parent is
                // still searched. Unity skips objects that are inactive in the hierarchy.
                if (includeInactive || go.activeSelfFlag)
                {
                    list.AddRange(go.GetComponents<T>());
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Calls the method of that name on every component that has one, with the value as its
        /// argument when the method takes one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed)
                {
                    Engine.Invoke(c, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal override Object CloneObject()
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CloneTree(this, map);
            // As in Unity, the copy's root is named "<name>(Clone)".
            copy.name = name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                foreach (GameObject go in Engine.Subtree(copy))
                {
                    Engine.AwakeAll(go);
                }
            }
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(src.name);
            map[src] = copy;
            map[src.trans] = copy.trans;
            copy.layer = src.layer;
            copy.activeSelfFlag = src.activeSelfFlag;
            copy.trans.localPosition = src.trans.localPosition;
            copy.trans.localScale = src.trans.localScale;
            copy.trans.localRotation = src.trans.localRotation;
            copy.trans.localEulerAngles = src.trans.localEulerAngles;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.trans)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.trans.SetParentLocal(copy.trans);
            }
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(src);
                    // Like Unity's serialiser: private collections stay as the new object made them.
                    if (!f.IsPublic && v != null && !(v is ValueType || v is string || v is Object))
                    {
                        continue;
                    }
                    object mapped;
                    if (v != null && map.TryGetValue(v, out mapped))
                    {
                        v = mapped;
                    }
                    f.SetValue(dst, v);
                }
            }
            MonoBehaviour mb = dst as MonoBehaviour;
            if (mb != null)
            {
                mb.awoken = false;
                mb.started = false;
            }
        }
    }
}
