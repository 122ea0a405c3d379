// Stand-in for the Unity engine's player loop: the one static entry that a host (example/ or a
// test) calls once per frame. It sends Unity's messages (found by name on the component's type, at
// any access level), resumes coroutines, and carries out deferred destroys and scene unloads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> allObjects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loadingAsset;
        static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static bool sceneUnloadPending;

        /// <summary>
        /// Runs one frame of deltaTime seconds: Start, Update, coroutines, LateUpdate, OnGUI,
        /// FixedUpdate, then the deferred destroys and scene unloads.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Invoke(b, "Start", null);
                }
            }
            Broadcast(behaviours, "Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner != null && co.owner.gameObject.activeInHierarchy && Ready(co.waitFor))
                {
                    RunCoroutine(co);
                }
            }
            coroutines.RemoveAll(co => co.done || co.owner == null);
            Broadcast(behaviours, "LateUpdate");
            Broadcast(behaviours, "OnGUI");
            Broadcast(behaviours, "FixedUpdate");
            EndOfFrame();
        }

        /// <summary>
        /// Sends OnApplicationQuit to every active behaviour, as Unity does when the player stops.
        /// </summary>
        public static void Quit()
        {
            Broadcast(ActiveBehaviours(), "OnApplicationQuit");
        }

        /// <summary>
        /// Forgets every object, coroutine and pending destroy, so a new host run starts clean.
        /// </summary>
        public static void Reset()
        {
            // Forgotten objects read as destroyed (== null), so a static cache of one is looked up again.
            foreach (GameObject go in allObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            allObjects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            sceneUnloadPending = false;
            Application.quitRequested = false;
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.activeSceneName = string.Empty;
        }

        // Behaviours deactivated, disabled or destroyed earlier in the frame are skipped; those
        // added during it have not started and wait for the next frame.
        static void Broadcast(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    Invoke(b, message, null);
                }
            }
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in allObjects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    list.AddRange(go.GetComponents<MonoBehaviour>());
                }
            }
            return list;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return allObjects.FindAll(go => !go.destroyed);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            list.Add(root);
            foreach (Transform c in root.transform)
            {
                list.AddRange(Subtree(c.gameObject));
            }
            return list;
        }

        internal static void AwakeAll(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                AwakeOne(c);
            }
        }

        internal static void AwakeOne(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Invoke(b, "Awake", null);
            }
        }

        /// <summary>
        /// Calls the named method of the component's most derived type that declares it, passing
        /// value when the method takes one argument.
        /// </summary>
        internal static void Invoke(Component target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity: an exception thrown by a message is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methods[key] = found;
            return found;
        }

        internal static void RunCoroutine(Coroutine co)
        {
            co.waitFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    // As in Unity: the exception is logged and the coroutine ends.
                    Debug.LogError(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = current;
                return;
            }
            co.done = true;
        }

        static bool Ready(object waitFor)
        {
            WWW www = waitFor as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            Coroutine other = waitFor as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            return true;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> pair in pendingDestroys.ToArray())
            {
                if (pair.Value <= Time.time + 0.00001f)
                {
                    pendingDestroys.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
            if (sceneUnloadPending)
            {
                sceneUnloadPending = false;
                foreach (GameObject go in SceneObjects())
                {
                    if (go.transform.parent == null && !go.keepOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                go.transform.SetParentLocal(null);
                go.destroyed = true;
                go.transform.destroyed = true;
                allObjects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null && b.awoken)
                {
                    Invoke(b, "OnDestroy", null);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }
    }
}
