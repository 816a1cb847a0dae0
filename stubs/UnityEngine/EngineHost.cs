// Stand-in for the Unity engine (not the engine itself): the host side, the frame loop and the message calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static List<string> log = new List<string>();
        public static bool echo = true;

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static string sceneName;
        internal static bool loadPending;
        static Action<Transform> sceneBuild;
        static GameObject prefabHolder;
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // ---- host API ----

        public static void RegisterScene(string name, Action<Transform> build)
        {
            sceneName = name;
            sceneBuild = build;
        }

        // Destroys the scene (not DontDestroyOnLoad objects), builds it under an inactive root named after the
        // scene, then activates that root once: Awake of all, then OnEnable; Starts come with the next Step.
        public static void LoadScene()
        {
            if (sceneBuild == null)
            {
                throw new InvalidOperationException("EngineHost.LoadScene: no scene registered.");
            }
            loadPending = false;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad)
                {
                    DestroyNow(root);
                }
            }
            var sceneRoot = new GameObject(sceneName);
            sceneRoot.SetActive(false);
            sceneBuild(sceneRoot.transform);
            sceneRoot.SetActive(true);
        }

        // A hidden inactive object outside the scene: prefabs live under it and get no messages.
        public static Transform PrefabRoot
        {
            get
            {
                if ((object)prefabHolder == null)
                {
                    prefabHolder = new GameObject("PrefabRoot", false);
                    prefabHolder.selfActive = false;
                }
                return prefabHolder.transform;
            }
        }

        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.transform.SetParent(PrefabRoot, false);
            Resources.AddPrefab(path, prefab);
        }

        // One frame: pending Starts, Updates, due coroutines and Invokes, deferred destroys, a pending scene load,
        // then the end of the input frame.
        public static void Step(float dt)
        {
            Time.Advance(dt);
            RunStarts();
            // Only Update is sent each frame here, while Unity also sends FixedUpdate and
            // LateUpdate to live behaviours; this stub never calls those two.
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && b.live && !b.destroyed)
                {
                    Send(b, "Update");
                }
            }
            Scheduler.RunDue();
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            if (loadPending)
            {
                LoadScene();
            }
            Input.EndFrame();
        }

        // For a fresh test: everything goes without messages.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                MarkDestroyed(root);
            }
            if ((object)prefabHolder != null)
            {
                MarkDestroyed(prefabHolder);
            }
            prefabHolder = null;
            roots.Clear();
            behaviours.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            Scheduler.Clear();
            sceneName = null;
            sceneBuild = null;
            loadPending = false;
            Resources.ClearPrefabs();
            Time.Reset();
            Application.quitRequested = false;
            log.Clear();
        }

        // ---- messages ----

        internal static void Write(string line)
        {
            log.Add(line);
            if (echo)
            {
                Console.Out.WriteLine(line);
            }
        }

        internal static void LogException(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int end = trace.IndexOf('\n');
            string top = (end < 0 ? trace : trace.Substring(0, end)).Trim();
            if (top.StartsWith("at "))
            {
                top = top.Substring(3);
            }
            Debug.LogError(e.GetType().Name + ": " + e.Message + (top.Length > 0 ? " (at " + top + ")" : ""));
        }

        // A method of the script's own classes (any access level), most derived first.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        // An exception ends only this call; it is logged as an error.
        internal static void Call(MonoBehaviour b, MethodInfo method)
        {
            try
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = FindMethod(b.GetType(), message, 0);
            if (method != null && !b.destroyed)
            {
                Call(b, method);
            }
        }

        // ---- activation ----

        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (b.go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
                Enable(b);
            }
        }

        // After go's own flag or its parent changed: the subtree's behaviours get Awake (once) then OnEnable,
        // or stop their coroutines and get OnDisable.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now)
            {
                return;
            }
            var list = new List<MonoBehaviour>();
            go.CollectBehaviours(list);
            if (now)
            {
                foreach (MonoBehaviour b in list)
                {
                    if (!b.awoken && !b.destroyed && b.go.activeInHierarchy)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                }
                foreach (MonoBehaviour b in list)
                {
                    Enable(b);
                }
            }
            else
            {
                foreach (MonoBehaviour b in list)
                {
                    if (!b.go.activeInHierarchy)
                    {
                        Scheduler.Stop(b, null);
                    }
                }
                foreach (MonoBehaviour b in list)
                {
                    if (b.live && !b.go.activeInHierarchy)
                    {
                        b.live = false;
                        Send(b, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabledFlag)
            {
                Enable(b);
            }
            else if (b.live)
            {
                b.live = false;
                Send(b, "OnDisable");
            }
        }

        static void Enable(MonoBehaviour b)
        {
            if (b.awoken && !b.live && !b.destroyed && b.enabledFlag && b.go.activeInHierarchy)
            {
                b.live = true;
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    startQueue.Add(b);
                }
                Send(b, "OnEnable");
            }
        }

        // Behaviours that became enabled during this phase get their Start in it too.
        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.startQueued = false;
                    if (!b.started && b.live && !b.destroyed)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        // ---- destruction ----

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                var go = (GameObject)obj;
                var list = new List<MonoBehaviour>();
                go.CollectBehaviours(list);
                foreach (MonoBehaviour b in list)
                {
                    Scheduler.Stop(b, null);
                    Scheduler.CancelInvokes(b);
                }
                foreach (MonoBehaviour b in list)
                {
                    if (b.live)
                    {
                        b.live = false;
                        Send(b, "OnDisable");
                    }
                }
                foreach (MonoBehaviour b in list)
                {
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
                if (go.tr.parentTr != null)
                {
                    go.tr.parentTr.children.Remove(go.tr);
                    go.tr.parentTr = null;
                }
                else
                {
                    roots.Remove(go);
                }
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component)
            {
                var component = (Component)obj;
                if (component is MonoBehaviour)
                {
                    var b = (MonoBehaviour)component;
                    Scheduler.Stop(b, null);
                    Scheduler.CancelInvokes(b);
                    if (b.live)
                    {
                        b.live = false;
                        Send(b, "OnDisable");
                    }
                    if (b.awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                    behaviours.Remove(b);
                }
                component.go.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour)
                {
                    var b = (MonoBehaviour)c;
                    b.live = false;
                    behaviours.Remove(b);
                    Scheduler.Stop(b, null);
                    Scheduler.CancelInvokes(b);
                }
            }
            foreach (Transform child in go.tr.children)
            {
                MarkDestroyed(child.go);
            }
        }
    }
}
