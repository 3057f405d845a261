// Stand-in for the game engine's player loop: object registry, lifecycle messages, frames, coroutines, timers, destroys, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static string resourcesPath = "Resources";
        public static bool quitRequested;

        internal sealed class InvokeTimer { public MonoBehaviour owner; public string method; public float due, rate; public int frame; }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_routines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> s_timers = new List<InvokeTimer>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Callbacks posted from other threads (e.g. HTTP answers) run on the frame loop's thread, at the start of a frame.
        sealed class FrameContext : SynchronizationContext
        {
            readonly Queue<Action> m_posted = new Queue<Action>();
            public override void Post(SendOrPostCallback d, object state) { lock (m_posted) m_posted.Enqueue(() => d(state)); }
            public void Clear() { lock (m_posted) m_posted.Clear(); }
            public void Run()
            {
                while (true)
                {
                    Action next;
                    lock (m_posted) { if (m_posted.Count == 0) return; next = m_posted.Dequeue(); }
                    try { next(); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
        static readonly FrameContext s_context = new FrameContext();

        // Makes the calling thread the main thread: callbacks posted to it run in its frames.
        static void UseMainThread() { SynchronizationContext.SetSynchronizationContext(s_context); }

        static Engine() { UseMainThread(); }

        // One frame: posted callbacks, Start, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate, end-of-frame coroutines, due destroys.
        public static void RunFrame()
        {
            UseMainThread();
            Time.Advance();
            s_context.Run();
            MonoBehaviour[] live = Running();
            foreach (var mb in live) if (!mb.m_started && Alive(mb)) { mb.m_started = true; Send(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here, just before Update. In Unity it runs
            // on a fixed time step, so it can run zero, one or several times in a frame.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (var mb in live) if (Alive(mb)) Send(mb, message);
            ResumeRoutines(false);
            foreach (var t in s_timers.ToArray())
            {
                if (!s_timers.Contains(t) || t.frame >= Time.frameCount || Time.time < t.due) continue;
                if (!t.owner) { s_timers.Remove(t); continue; }
                if (t.rate < 0f) s_timers.Remove(t); else { t.due += t.rate; t.frame = Time.frameCount; }
                Send(t.owner, t.method);
            }
            foreach (var mb in live) if (Alive(mb)) Send(mb, "LateUpdate");
            ResumeRoutines(true);
            var due = s_destroys.Where(d => d.Value <= Time.time).ToArray();
            s_destroys.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) if (d.Key) DestroyNow(d.Key);
            Input.ClearFrameState();
        }

        // A message the engine sends to every running script, such as OnApplicationQuit, OnApplicationPause or OnApplicationFocus.
        public static void SendToAll(string message, object arg = null)
        {
            foreach (var mb in Running()) if (Alive(mb)) Send(mb, message, arg);
        }

        // The scripts running now, on active objects.
        static MonoBehaviour[] Running()
        {
            return s_objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(Alive).ToArray();
        }

        // Clears every object, coroutine, timer and the clock (for tests); old objects compare equal to null afterwards.
        public static void Reset()
        {
            foreach (var g in s_objects) { g.m_destroyed = true; foreach (var c in g.m_components) c.m_destroyed = true; }
            s_objects.Clear(); s_routines.Clear(); s_timers.Clear(); s_destroys.Clear();
            Resources.prefabs.Clear();
            Time.Reset();
            quitRequested = false;
            s_context.Clear();
            UseMainThread();
        }

        static bool Alive(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(Inst).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
            return s_methods[(type, name, args)] = found;
        }

        // Calls a message method by name (any access level); exceptions are logged, not thrown.
        internal static void Send(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour mb)) return;
            MethodInfo m = (arg != null ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator e) StartRoutine(mb, e, name);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static void Activate(Component c)
        {
            if (!c.m_awoken) { c.m_awoken = true; Send(c, "Awake"); }
            if (!c.m_destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        // Runs Awake/OnEnable (or OnDisable and coroutine stops) down the hierarchy after activeInHierarchy changed.
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                if (active) Activate(c);
                else
                {
                    if (c.m_awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
                    if (c is MonoBehaviour mb) StopRoutines(mb, r => true);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void ScheduleDestroy(Object obj, float t) { s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                go.transform.m_parent?.m_children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy a Transform: destroy its GameObject instead"); return; }
                if (c.m_awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c.m_awoken) Send(c, "OnDestroy");
            c.m_destroyed = true;
            if (c is MonoBehaviour mb) { StopRoutines(mb, r => true); s_timers.RemoveAll(t => t.owner == mb); }
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
            c.m_stack.Push(routine);
            s_routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_routines.Where(r => r.m_owner == owner && which(r)).ToArray()) c.m_done = true;
            s_routines.RemoveAll(r => r.m_done);
        }

        // Runs the routine until it yields something to wait for; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine c)
        {
            while (!c.m_done && c.m_stack.Count > 0)
            {
                IEnumerator top = c.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (c.m_done) return;
                if (!moved) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                c.m_wait = y;
                c.m_frame = Time.frameCount;
                c.m_resumeAt = y is WaitForSeconds w ? Time.time + w.m_seconds : 0f;
                return;
            }
            c.m_done = true;
            s_routines.Remove(c);
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (var c in s_routines.ToArray())
            {
                bool eof = c.m_wait is WaitForEndOfFrame;
                if (c.m_done || eof != endOfFrame || !eof && c.m_frame >= Time.frameCount) continue;
                if (!c.m_owner) { c.m_done = true; s_routines.Remove(c); continue; }
                bool ready = c.m_wait switch
                {
                    WaitForSeconds _ => Time.time >= c.m_resumeAt,
                    Coroutine other => other.m_done,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Step(c);
            }
        }

        // ---- Invoke ----
        internal static void AddTimer(MonoBehaviour owner, string method, float time, float rate)
        {
            s_timers.Add(new InvokeTimer { owner = owner, method = method, due = Time.time + time, rate = rate, frame = Time.frameCount });
        }

        // ---- Instantiate ----
        static readonly HashSet<FieldInfo> s_skipFields = new HashSet<FieldInfo>(
            typeof(Object).GetFields(Inst).Concat(typeof(Component).GetFields(Inst))
            .Concat(typeof(Transform).GetFields(Inst).Where(f => f.Name == "m_parent" || f.Name == "m_children")));

        internal static Object Clone(Object original)
        {
            if (original is GameObject go) return CloneHierarchy(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                CloneHierarchy(c.gameObject, map);
                return map[c];
            }
            // Objects that are neither GameObjects nor components, such as a ScriptableObject, get
            // a shallow MemberwiseClone here, so the copy shares its arrays, lists and referenced
            // objects with the original. Unity instead copies their serialized data into the new
            // instance.
            var copy = (Object)s_memberwiseClone.Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            GameObject root = CreateCopies(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToArray()) CopyFields(pair.Key, pair.Value, map);
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return root;
        }

        static GameObject CreateCopies(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            foreach (Component c in source.m_components.Where(c => !c.m_destroyed))
            {
                if (c is Transform) { map[c] = go.transform; continue; }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                Transform t = CreateCopies(child.gameObject, map).transform;
                t.m_parent = go.transform;
                go.transform.m_children.Add(t);
            }
            return go;
        }

        // Copies serialized fields (public or [SerializeField]; every field of stand-in types), remapping references
        // into the cloned hierarchy; arrays and lists get fresh copies.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Inst))
                    if (!f.IsInitOnly && !s_skipFields.Contains(f) && Serialized(f)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        internal static bool Serialized(FieldInfo f)
        {
            string asm = f.DeclaringType.Assembly.GetName().Name;
            return asm == "UnityEngine" || asm == "Plugins" || f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))
                || f.IsDefined(typeof(SerializeField), true);
        }

        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Objects in the hierarchy map to their clones; arrays, lists and [Serializable] non-BCL classes (UI events) are copied.
        static object Remap(object value, Dictionary<Object, Object> map, int depth = 0)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value == null || depth > 8) return value;
            Type type = value.GetType();
            if (value is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Remap(item, map, depth + 1));
                return copy;
            }
            if (value is Delegate d) // listeners on objects of the hierarchy follow to the clones
                return d.Target is Object target && map.TryGetValue(target, out Object to) && d.GetInvocationList().Length == 1
                    ? Delegate.CreateDelegate(type, to, d.Method) : d;
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                object copy = s_memberwiseClone.Invoke(value, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Inst)) f.SetValue(copy, Remap(f.GetValue(copy), map, depth + 1));
                return copy;
            }
            // Any other reference type, such as a Dictionary or HashSet in a public field, ends up
            // shared by the original and the clone here. Unity does not serialize those types, so
            // in its clones they keep whatever the constructor or field initializer set.
            return value;
        }
    }
}
