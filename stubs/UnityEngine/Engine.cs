// Stand-in for the Unity engine: the player loop that the host program drives.
// Scenes are not files: the host's SceneLoader builds each scene's root objects when the game loads it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            public string method;
            public float due;
            public float repeat;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public float due;
        }

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static readonly List<AsyncOperation> levelQueue = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();
        private static List<Component> sceneBatch;
        private static DateTime startTime = DateTime.UtcNow;
        private static DateTime lastFrame = DateTime.UtcNow;

        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        internal static bool BuildingAsset;

        /// <summary>Runs the action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        /// <summary>Builds the root objects of the named scene (the host's part).</summary>
        public static Action<string> SceneLoader;

        /// <summary>The frame being run.</summary>
        public static int Frame { get; private set; }

        /// <summary>Set when the game calls Application.Quit; the host may clear it to go on.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Forgets every object, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) DestroyNow(root);
            roots.Clear();
            destroyQueue.Clear();
            running.Clear();
            levelQueue.Clear();
            QuitRequested = false;
            Time.timeScale = 1f;
            startTime = lastFrame = DateTime.UtcNow;
            Time.time = Time.deltaTime = 0f;
        }

        /// <summary>Loads the first scene, as the player does at start.</summary>
        public static void Start(string scene)
        {
            LoadLevelNow(scene, false);
        }

        /// <summary>Runs frames until the condition holds, the game quits or the time passes.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout, int frameMilliseconds = 10)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end && !QuitRequested)
            {
                Step();
                if (condition != null && condition()) return true;
                System.Threading.Thread.Sleep(frameMilliseconds);
            }
            return condition != null && condition();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            DateTime now = DateTime.UtcNow;
            float dt = (float)(now - lastFrame).TotalSeconds;
            lastFrame = now;
            Frame++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup = (float)(now - startTime).TotalSeconds;
            Time.frameCount = Frame;

            while (posted.TryDequeue(out Action action)) action();
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update", null);
            RunInvocations(behaviours);
            foreach (GameObject go in SceneObjects().ToArray())
                if (go.activeInHierarchy) go.GetComponent<NavMeshAgent>()?.Tick();
            ResumeCoroutines(false);
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
            ProcessDestroys();
            foreach (MonoBehaviour b in ActiveBehaviours())
                if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI", null);
            // A level loaded this frame is done at its end: its scripts wake now and start next frame.
            ProcessLevelLoads();
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }

        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static GameObject[] Roots() { return roots.Where(r => !r.destroyed).ToArray(); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<GameObject>(Roots().Reverse());
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                var children = go.transform.children;
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i].gameObject);
            }
        }

        public static Type FindType(string name)
        {
            return types.GetOrAdd(name, n => AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(n, false))
                .FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t)));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (!methods.TryGetValue((type, name), out MethodInfo m))
                {
                    for (Type t = type; t != null && m == null; t = t.BaseType)
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                            .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    methods[(type, name)] = m;
                }
                return m;
            }
        }

        /// <summary>Calls a script's message method by name; false when it has none.</summary>
        internal static bool Call(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                object result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        // ---- life cycle ----

        internal static void Created(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (sceneBatch != null)
            {
                sceneBatch.Add(c);
                return;
            }
            Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive) Wake(mb);
                else if (mb.awoken)
                {
                    mb.StopAllCoroutines();
                    if (mb.enabled) Call(mb, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        internal static void EnabledChanged(Behaviour b, bool nowEnabled)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject.isAsset) return;
            if (nowEnabled) Wake(mb);
            else if (mb.awoken) Call(mb, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            destroyQueue.Add(new PendingDestroy { target = obj, due = Time.time + t });
        }

        private static void ProcessDestroys()
        {
            foreach (PendingDestroy d in destroyQueue.Where(d => d.due <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else
                {
                    DestroyComponent(c, c.gameObject.activeInHierarchy);
                    c.gameObject.components.Remove(c);
                }
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                mb.StopAllCoroutines();
                mb.invocations.Clear();
                if (active && mb.enabled) Call(mb, "OnDisable", null);
                Call(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            mb.invocations.Add(new Invocation { method = method, due = Time.time + time, repeat = repeat });
        }

        private static void RunInvocations(List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                foreach (Invocation inv in mb.invocations.ToArray())
                {
                    if (inv.due > Time.time || mb.destroyed || !mb.invocations.Contains(inv)) continue;
                    if (inv.repeat > 0) inv.due += inv.repeat;
                    else mb.invocations.Remove(inv);
                    Call(mb, inv.method, null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            if (owner.gameObject.isAsset || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            owner.coroutines.Add(co);
            running.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.Stop();
                return;
            }
            object y = co.routine.Current;
            co.frame = Frame;
            co.wait = y;
            if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
            else if (y is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested, null);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                case WWW www: return www.isDone;
                default: return !endOfFrame && co.frame < Frame;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Forget(Coroutine co) { running.Remove(co); }

        // ---- scenes ----

        internal static AsyncOperation QueueLevel(string name, bool additive)
        {
            var op = new AsyncOperation { level = name, additive = additive };
            levelQueue.Add(op);
            return op;
        }

        private static void ProcessLevelLoads()
        {
            foreach (AsyncOperation op in levelQueue.ToArray())
            {
                levelQueue.Remove(op);
                LoadLevelNow(op.level, op.additive);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        private static void LoadLevelNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject root in Roots())
                    if (!root.keepOnLoad) DestroyNow(root);
                Application.loadedLevelName = name;
            }
            Debug.Log("Loading scene " + name);
            BuildScene(() => SceneLoader?.Invoke(name));
        }

        /// <summary>Builds objects as a scene or prefab would hold them: serialized fields filled, then Awake.</summary>
        public static void BuildScene(Action build)
        {
            var outer = sceneBatch;
            sceneBatch = new List<Component>();
            List<Component> batch = sceneBatch;
            try
            {
                build();
            }
            finally
            {
                sceneBatch = outer;
            }
            foreach (Component c in batch) FillSerializedFields(c);
            foreach (Component c in batch) Created(c);
        }

        /// <summary>Fills the script's serialized object references that the scene would have wired with blank placeholders.</summary>
        internal static void FillSerializedFields(Component c)
        {
            if (!(c is MonoBehaviour) || IsStub(c.GetType())) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                object current = f.GetValue(c);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (current as Object != null) continue;
                    object value = Placeholder(c, f.Name, ft);
                    if (value != null) f.SetValue(c, value);
                }
                else if (current == null) f.SetValue(c, Deserialized(ft, 0));
            }
        }

        /// <summary>What Unity's deserializer leaves in a serialized field that the scene leaves empty.</summary>
        private static object Deserialized(Type type, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth < 7 && type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(value) == null)
                        f.SetValue(value, Deserialized(f.FieldType, depth + 1));
                return value;
            }
            return null;
        }

        private static object Placeholder(Component owner, string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform)
                || (typeof(Component).IsAssignableFrom(type) && IsStub(type) && !type.IsAbstract))
            {
                GameObject go = (owner.transform.Find(name) ?? Descendant(owner.transform, name))?.gameObject;
                if (go == null)
                {
                    bool outer = BuildingAsset;
                    BuildingAsset = owner.gameObject.isAsset;
                    go = new GameObject(name);
                    BuildingAsset = outer;
                    go.transform.SetParent(owner.transform, false);
                }
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                if (type == typeof(RectTransform)) return go.AddComponentInternal(typeof(RectTransform), false);
                return go.GetComponent(type) ?? go.AddComponentInternal(type, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
                return (owner.transform.Find(name) ?? Descendant(owner.transform, name))?.GetComponent(type);
            if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            return null;
        }

        /// <summary>The nearest object of that name below the transform (breadth first), or null.</summary>
        private static Transform Descendant(Transform root, string name)
        {
            var queue = new Queue<Transform>(root.children);
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                if (t.name == name) return t;
                foreach (Transform child in t.children) queue.Enqueue(child);
            }
            return null;
        }

        /// <summary>The assembly that holds the game's own scripts.</summary>
        public static string GameAssembly = "Assembly-CSharp";

        internal static bool IsStub(Type t) { return t.Assembly.GetName().Name != GameAssembly; }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) yield return f;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, null, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var created = new List<Component>();
            GameObject clone = CloneTree(source, map, created);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, IsStub(from.GetType()));
            foreach (Component c in created) Created(c);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActive(source.activeSelf);
            map[source] = go;
            Transform st = source.transform;
            if (st is RectTransform srt)
            {
                var rt = (RectTransform)go.AddComponentInternal(typeof(RectTransform), false);
                rt.CopyRect(srt);
            }
            Transform t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = go.AddComponentInternal(c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
                created.Add(copy);
            }
            foreach (Transform child in st.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, created);
                childCopy.transform.SetParent(t, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array array && map != null)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && map != null)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
