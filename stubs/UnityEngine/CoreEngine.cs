// Stand-in for Unity (UnityEngine): the engine's frame loop and the host's part (scenes, prefabs,
// frames stepped by the host), with message methods found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Scheduled
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Scheduled> invokes = new List<Scheduled>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static List<Action> later = new List<Action>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
        internal static int hold;
        internal static int pendingScene = -1;

        public static float FrameTime = 0.02f;
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-stand-in");
        public static Action<string> Log = line => Console.WriteLine(line);
        public static event Action FrameStarted;
        public static event Action Resetting;

        public static void Later(Action action)
        {
            later.Add(action);
        }

        public static void RegisterScene(int buildIndex, string name, Action builder)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, builder);
        }

        internal static int SceneIndex(string name)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in scenes)
                if (s.Value.Key == name)
                    return s.Key;
            Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered");
            return -1;
        }

        public static void Build(Action builder)
        {
            hold++;
            try
            {
                builder();
            }
            finally
            {
                hold--;
            }
            foreach (GameObject go in objects.ToArray())
                RefreshTree(go);
        }

        public static GameObject MakePrefab(GameObject go)
        {
            if (go.transform.parent != null)
                go.transform.SetParent(null, true);
            MarkAsset(go);
            return go;
        }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                MarkAsset(child.gameObject);
        }

        public static void RegisterPrefab(string name, GameObject prefab)
        {
            prefabs[name] = MakePrefab(prefab);
        }

        public static GameObject GetPrefab(string name)
        {
            return prefabs.TryGetValue(name, out GameObject p) ? p : null;
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => !o.destroyed).ToArray();
        }

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            later.Clear();
            scenes.Clear();
            prefabs.Clear();
            hold = 0;
            pendingScene = -1;
            FrameTime = 0.02f;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
        }

        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 0.0001f;
            while (Time.time < end)
                Step();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        static void Frame()
        {
            Time.frameCount++;
            // Every frame lasts exactly FrameTime rather than the measured time as in Unity, so
            // frame lengths don't depend on the machine.
            Time.deltaTime = FrameTime;
            Time.fixedDeltaTime = FrameTime;
            Time.time += FrameTime;

            List<Action> now = later;
            later = new List<Action>();
            foreach (Action a in now)
                Guard(a);
            if (FrameStarted != null)
                Guard(FrameStarted);

            foreach (MonoBehaviour b in Behaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Message(b, "Start");
                }
            // FixedUpdate runs exactly once per frame, with the same step as Update, whereas Unity
            // runs it on its own fixed timestep, zero, one or several times per frame.
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started)
                    Message(b, "FixedUpdate");
            Guard(Physics.StepFrame);
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started)
                    Message(b, "Update");

            ResumeRoutines(false);
            RunInvokes();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Animator a in go.GetComponents<Animator>())
                        if (a.enabled)
                            Guard(a.StepFrame);

            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started)
                    Message(b, "LateUpdate");
            // There is no rendering, so WaitForEndOfFrame coroutines resume right after
            // LateUpdate, whereas Unity resumes them after the frame has been rendered.
            ResumeRoutines(true);

            foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
                if (d.Value <= Time.time + 0.0001f)
                {
                    toDestroy.Remove(d);
                    Object.DestroyImmediate(d.Key);
                }

            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadNow(index);
            }
        }

        static void LoadNow(int index)
        {
            if (!scenes.TryGetValue(index, out KeyValuePair<string, Action> scene))
            {
                Debug.LogError("Scene " + index + " couldn't be loaded: not registered");
                return;
            }
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keep)
                    DestroyObject(go);
            Build(scene.Value);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b)
                            list.Add(b);
            return list;
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Life cycle: Awake once the object is active, OnEnable/OnDisable as it becomes live or not.
        internal static void Refresh(MonoBehaviour b)
        {
            if (hold > 0 || b.destroyed || b.gameObject.isAsset)
                return;
            bool active = b.gameObject.activeInHierarchy;
            if (!b.awoken && active)
            {
                b.awoken = true;
                Message(b, "Awake");
                if (b.destroyed)
                    return;
            }
            bool shouldLive = b.awoken && active && b.enabled && !b.destroyed;
            if (shouldLive && !b.live)
            {
                b.live = true;
                Message(b, "OnEnable");
            }
            else if (!shouldLive && b.live)
            {
                b.live = false;
                Message(b, "OnDisable");
            }
            if (!active)
                StopRoutines(b, null, null);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (hold > 0 || go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                    Refresh(b);
            foreach (Transform child in go.transform.children.ToArray())
                RefreshTree(child.gameObject);
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
                return;
            List<GameObject> tree = new List<GameObject>();
            Gather(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.live)
                    {
                        b.live = false;
                        Message(b, "OnDisable");
                    }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.awoken)
                        Message(b, "OnDestroy");
                    c.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
                routines.RemoveAll(r => r.owner.gameObject == g);
            }
            Transform parent = go.transform.parent;
            if (parent != null)
                parent.children.Remove(go.transform);
        }

        static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
                Gather(child.gameObject, tree);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component; destroy the GameObject instead");
                return;
            }
            if (c is MonoBehaviour b)
            {
                if (b.live)
                {
                    b.live = false;
                    Message(b, "OnDisable");
                }
                if (b.awoken)
                    Message(b, "OnDestroy");
                routines.RemoveAll(r => r.owner == b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // Message methods by name: private ones and those of base classes too, the most derived first;
        // with an attribute, only methods marked with it (Photon's [PunRPC]).
        public static MethodInfo FindMethod(Type type, string name, int argCount, Type attribute = null)
        {
            foreach (MethodInfo m in Methods(type, name))
            {
                if (attribute != null && !m.IsDefined(attribute, true))
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                int required = ps.Count(p => !p.IsOptional);
                if (argCount >= required && argCount <= ps.Length)
                    return m;
            }
            return null;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            if (!methods.TryGetValue(key, out MethodInfo[] found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() && SameParameters(x, m)))
                            list.Add(m);
                found = list.ToArray();
                methods[key] = found;
            }
            return found;
        }

        static bool SameParameters(MethodInfo a, MethodInfo b)
        {
            return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
        }

        static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null)
                return;
            object result = Invoke(b, m, new object[m.GetParameters().Length], true);
            if (result is IEnumerator routine)
                StartRoutine(b, routine, null);
        }

        public static bool Call(MonoBehaviour target, string method, params object[] args)
        {
            args = args ?? new object[] { null };
            MethodInfo m = FindMethod(target.GetType(), method, args.Length) ?? FindMethod(target.GetType(), method, 0);
            if (m == null)
                return false;
            object result = Invoke(target, m, args, false);
            if (result is IEnumerator routine)
                StartRoutine(target, routine, null);
            return true;
        }

        internal static object Invoke(MonoBehaviour target, MethodInfo m, object[] args, bool message)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] full = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (!message && i < args.Length)
                    full[i] = args[i];
                else
                    full[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
            }
            try
            {
                return m.Invoke(target, full);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Like a message sent to every active object: a disabled component gets it too.
        public static void Broadcast(string method, params object[] args)
        {
            args = args ?? new object[] { null };
            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, method, args);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.waiting = c.routine.Current;
            if (c.waiting is WaitForSeconds w)
                c.resumeAt = Time.time + w.seconds;
            else if (c.waiting is IEnumerator nested)
                c.waiting = StartRoutine(c.owner, nested, null);
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || c.owner.destroyed)
                    continue;
                bool atEnd = c.waiting is WaitForEndOfFrame;
                if (atEnd != endOfFrame || (!atEnd && c.lastFrame >= Time.frameCount))
                    continue;
                bool ready;
                if (c.waiting is WaitForSeconds)
                    ready = Time.time >= c.resumeAt - 0.0001f;
                else if (c.waiting is WaitUntil u)
                    ready = Predicate(u);
                else if (c.waiting is Coroutine inner)
                    ready = inner.done;
                else
                    ready = true;
                if (ready)
                    Advance(c);
            }
            routines.RemoveAll(r => r.done || r.owner.destroyed);
        }

        static bool Predicate(WaitUntil u)
        {
            try
            {
                return u.predicate();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        internal static void StopRoutines(MonoBehaviour owner, string name, Coroutine one)
        {
            foreach (Coroutine c in routines)
                if (c.owner == owner && (one == null || c == one) && (name == null || c.methodName == name))
                    c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Scheduled { owner = owner, method = method, due = Time.time + delay, repeat = repeat, frame = Time.frameCount });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(s => s.owner == owner && (method == null || s.method == method));
        }

        static void RunInvokes()
        {
            foreach (Scheduled s in invokes.ToArray())
            {
                if (!invokes.Contains(s))
                    continue;
                if (s.owner.destroyed)
                {
                    invokes.Remove(s);
                    continue;
                }
                if (s.frame >= Time.frameCount || Time.time < s.due - 0.0001f)
                    continue;
                if (s.repeat > 0f)
                    s.due += s.repeat;
                else
                    invokes.Remove(s);
                MethodInfo m = FindMethod(s.owner.GetType(), s.method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + s.owner.GetType().Name + "." + s.method + " couldn't be called.");
                else
                    Invoke(s.owner, m, new object[0], true);
            }
        }
    }
}
