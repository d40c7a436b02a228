// Stand-in for the Unity engine's player loop: Unity cannot run here, so the host registers scene
// builders and calls Frame; this runs the scripts' lifecycle, coroutines and animation events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Animator.Scheduled> animationEvents = new List<Animator.Scheduled>();
        private static readonly HashSet<Transform> detachedFrom = new HashSet<Transform>(ReferenceEqualityComparer.Instance);
        internal static string pendingLoad;
        private static bool building;
        private static int frame;

        public static string CurrentScene { get; private set; }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return sceneObjects.Where(g => !g.destroyed).ToArray(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!builders.TryGetValue(name, out build))
            {
                // An unregistered name throws here, whereas Unity's LoadScene logs an error for a
                // scene it cannot find and carries on.
                throw new InvalidOperationException("No scene is registered as " + name + ".");
            }
            pendingLoad = null;
            foreach (GameObject gameObject in sceneObjects.ToArray())
            {
                DestroyNow(gameObject);
            }
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            animationEvents.Clear();
            pendingDestroy.Clear();
            Time.sinceLoad = 0;
            CurrentScene = name;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                Awake(behaviour);
            }
            FlushDestroy();
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.Advance(deltaTime);
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken && !behaviour.started && behaviour.IsActiveAndEnabled)
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.IsActiveAndEnabled)
                {
                    // Only Awake, Start, Update, OnDestroy, OnApplicationPause and animation-event
                    // methods are ever called; the player loop never sends LateUpdate,
                    // FixedUpdate, OnEnable or OnDisable, which Unity also sends.
                    Call(behaviour, "Update");
                }
            }
            RunCoroutines();
            RunAnimationEvents();
            FlushDestroy();
            if (pendingLoad != null)
            {
                LoadScene(pendingLoad);
            }
            Input.EndFrame();
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                MethodInfo method = FindMethod(behaviour.GetType(), "OnApplicationPause", typeof(bool));
                if (method != null && behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, new object[] { paused }, null);
                }
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            MakePrefab(prefab);
            return prefab;
        }

        public static GameObject Find(string name)
        {
            return sceneObjects.FirstOrDefault(g => !g.destroyed && g.name == name);
        }

        public static void Reset()
        {
            foreach (GameObject gameObject in sceneObjects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            animationEvents.Clear();
            pendingDestroy.Clear();
            detachedFrom.Clear();
            pendingLoad = null;
            CurrentScene = null;
            building = false;
            Time.Reset();
            Input.Clear();
        }

        internal static void MakePrefab(GameObject root)
        {
            foreach (GameObject gameObject in root.Tree())
            {
                gameObject.isPrefab = true;
                sceneObjects.Remove(gameObject);
                behaviours.RemoveAll(b => b.go == gameObject);
            }
        }

        // Awake for the not yet awoken scripts of an active scene object and its children, unless a builder runs.
        internal static void AwakeTree(GameObject root)
        {
            if (building || root.isPrefab || !root.activeInHierarchy)
            {
                return;
            }
            foreach (GameObject gameObject in root.Tree().ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Awake(behaviour);
                    }
                }
            }
        }

        private static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken && !behaviour.destroyed && !behaviour.go.isPrefab && behaviour.go.activeInHierarchy)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine();
            coroutine.owner = owner;
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner.destroyed || !coroutine.owner.go.activeInHierarchy)
                {
                    coroutine.done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            StopInactiveCoroutines();
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                bool waiting = coroutine.waitingFor != null ? !coroutine.waitingFor.done : Time.scaled < coroutine.resumeAt;
                if (!coroutine.done && coroutine.lastFrame != frame && !waiting)
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // Runs the coroutine to its next yield: null waits a frame, WaitForSeconds scaled time,
        // a Coroutine its end; an IEnumerator runs nested.
        private static void Step(Coroutine coroutine)
        {
            coroutine.lastFrame = frame;
            coroutine.waitingFor = null;
            coroutine.resumeAt = 0;
            while (coroutine.stack.Count > 0)
            {
                IEnumerator top = coroutine.stack.Peek();
                if (!top.MoveNext())
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeAt = Time.scaled + (decimal)wait.seconds;
                    return;
                }
                if (current is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    coroutine.waitingFor = other;
                    return;
                }
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                return;
            }
            coroutine.done = true;
        }

        private static void RunAnimationEvents()
        {
            foreach (Animator.Scheduled due in animationEvents.Where(e => e.due <= Time.scaled).OrderBy(e => e.due).ToArray())
            {
                if (animationEvents.Remove(due) && due.animator.go.activeInHierarchy && !due.animator.destroyed)
                {
                    foreach (Component component in due.animator.go.components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour)
                        {
                            Call(behaviour, due.method);
                        }
                    }
                }
            }
        }

        private static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (obj is GameObject gameObject)
                    {
                        DestroyNow(gameObject);
                    }
                    else if (obj is Component component && !(component is Transform) && !component.destroyed)
                    {
                        CallOnDestroy(component);
                        component.destroyed = true;
                        component.go.components.Remove(component);
                    }
                    else
                    {
                        obj.destroyed = true;
                    }
                }
            }
            foreach (Transform parent in detachedFrom)
            {
                parent.children.RemoveAll(c => c.destroyed);
            }
            detachedFrom.Clear();
            sceneObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void DestroyNow(GameObject root)
        {
            if (root.destroyed)
            {
                return;
            }
            foreach (GameObject gameObject in root.Tree().ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    CallOnDestroy(component);
                    component.destroyed = true;
                }
                gameObject.destroyed = true;
            }
            if ((object)root.rectTransform.parentTransform != null)
            {
                detachedFrom.Add(root.rectTransform.parentTransform);
            }
        }

        private static void CallOnDestroy(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed)
            {
                Call(behaviour, "OnDestroy");
            }
        }

        // Script methods are found by name at any access level, as Unity does.
        private static object Call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name);
            // BindingFlags.DoNotWrapExceptions lets an exception thrown by a script method leave
            // Frame or LoadScene unwrapped, and the rest of that pass over the scripts does not
            // run; Unity logs such an exception and goes on with the other scripts.
            return method == null ? null : method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static MethodInfo FindMethod(Type type, string name, params Type[] parameters)
        {
            MethodInfo method;
            if (!methods.TryGetValue((type, name), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                methods[(type, name)] = method;
            }
            return method;
        }
    }
}
