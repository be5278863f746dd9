// Stand-in for Unity's player loop: lifecycle messages, coroutines, the main-thread context, one static entry point a frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<Component> pendingStarts = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly MainThreadContext context = new MainThreadContext();
        public const float FrameTime = 0.05f;
        internal static bool loadingScene;

        /// <summary>Runs one frame: posted continuations, pending Starts, Updates, coroutines, end of frame, destroys, then a pending scene load.</summary>
        public static void Frame()
        {
            // Whichever thread calls Frame plays Unity's main thread: it gets this context and
            // runs the queued continuations.
            SynchronizationContext.SetSynchronizationContext(context);
            context.Run();
            foreach (var c in pendingStarts.ToList())
            {
                if (!c || !IsLive(c)) continue;
                pendingStarts.Remove(c);
                Send(c, "Start");
            }
            // Only Update is sent here each frame, while Unity also calls FixedUpdate and
            // LateUpdate, which never run in this loop.
            foreach (var c in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (c && IsLive(c) && !pendingStarts.Contains(c)) Send(c, "Update");
            StepCoroutines(false);
            StepCoroutines(true);
            foreach (var o in pendingDestroys.ToList()) Object.DestroyNow(o);
            pendingDestroys.Clear();
            SceneManagement.SceneManager.LoadPending();
            // Game time moves a fixed 0.05 s per frame, not real time, so a WaitForSeconds(1) is
            // ready after about 20 frames, however long RunUntil's 5 ms sleeps take.
            Time.time += FrameTime;
            Time.frameCount++;
        }

        /// <summary>Runs frames until the condition holds or the count runs out; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 200, int millisecondsPerFrame = 5)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
                if (millisecondsPerFrame > 0) Thread.Sleep(millisecondsPerFrame);
            }
            return condition();
        }

        /// <summary>Destroys every object and forgets all pending work, as a new run of the player would start.</summary>
        public static void Reset()
        {
            foreach (var g in roots.ToList()) Object.DestroyNow(g);
            roots.Clear(); pendingDestroys.Clear(); pendingStarts.Clear(); coroutines.Clear();
            SceneManagement.SceneManager.Clear();
            Time.time = 0; Time.frameCount = 0;
        }

        internal static void Broadcast(string message)
        {
            foreach (var c in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                if (c && IsLive(c)) Send(c, message);
        }

        static bool IsLive(Component c) => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        internal static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(r => r.transform.Descendants(true)).Select(t => t.gameObject);

        internal static void Awaken(Component c)
        {
            if (c.awoken || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Send(c, "Awake");
            if (c is Behaviour b && b.enabled && c) Send(c, "OnEnable");
            if (c is MonoBehaviour) pendingStarts.Add(c);
        }

        internal static void Awaken(GameObject go)
        {
            foreach (var t in go.transform.Descendants(true).ToList())
            {
                t.gameObject.awaken = true;
                foreach (var c in t.gameObject.components.ToList()) Awaken(c);
            }
        }

        internal static void ActivationChanged(GameObject go, bool active) => ActivationChanged(go, active, true);

        static void ActivationChanged(GameObject go, bool active, bool first)
        {
            if (!first && !go.activeSelf) return;
            foreach (var c in go.components.ToList())
            {
                if (active && !c.awoken) { if (go.awaken) Awaken(c); continue; }
                if (!c.awoken || !(c is Behaviour b) || !b.enabled) continue;
                Send(c, active ? "OnEnable" : "OnDisable");
                if (!active) StopCoroutines(c as MonoBehaviour);
            }
            foreach (var child in go.transform.Children().ToList()) ActivationChanged(child.gameObject, active, false);
        }

        // Calls a message by name, whatever its access; an exception is logged, as Unity does.
        internal static object Send(Component c, string message, params object[] args)
        {
            for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (m == null) continue;
                try
                {
                    var result = m.Invoke(c, args);
                    // Any message that returns an IEnumerator is started as a coroutine, while
                    // Unity does this for Start but not for Awake, Update or OnEnable.
                    if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                    return result;
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (owner == null) return;
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner))) co.stopped = true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.stopped || !co.owner) { co.done = true; continue; }
                if ((co.waiting is WaitForEndOfFrame) != endOfFrame || co.startedFrame == Time.frameCount && !endOfFrame && co.waiting == null) continue;
                if (co.waiting is WaitForEndOfFrame || Ready(co.waiting)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(object waiting)
        {
            switch (waiting)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= w.until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.startedFrame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                bool more;
                try { more = co.stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                var current = co.stack.Peek().Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
                co.waiting = current;
                // A yielded value of a kind Ready does not know, such as an int, resumes the
                // routine at once in this step, where Unity waits a frame as it does for null.
                if (Ready(current) && !(current == null || current is WaitForEndOfFrame || current is WaitForSeconds)) continue;
                return;
            }
            co.done = true;
        }

        // Unity's serializer leaves no serialized field null: strings are empty, lists and arrays empty, [Serializable] classes built.
        internal static void InitSerialized(object target, int depth = 0)
        {
            // This stops after eight levels of nesting, while Unity's serializer allows ten.
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsNotSerialized) continue;
                    var t = f.FieldType;
                    var value = f.GetValue(target);
                    if (value == null)
                    {
                        if (t == typeof(string)) value = "";
                        else if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
                        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                        else if (t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                                 && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                        else continue;
                        f.SetValue(target, value);
                    }
                    if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t)) InitSerialized(value, depth + 1);
                }
        }

        // Field-by-field copy of a component, with references inside the copied hierarchy pointing at their copies.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, serialized or not, while Unity's Instantiate copies
            // only serialized fields.
            for (var type = source.GetType(); type != null && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: case Delegate _: return value;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var t = value.GetType();
            // Structs and non-[Serializable] objects are kept as they are, so Object references
            // inside them still point at the originals rather than at their copies, unlike Unity
            // for serialized fields.
            if (t.IsValueType || !t.IsSerializable) return value;
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, clone, map);
            return clone;
        }

        internal static object CopyPlain(object value)
        {
            var clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, clone, new Dictionary<Object, Object>());
            return clone;
        }

        // Unity's main-thread context: awaited continuations run in the next frame, on the main thread.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
            public void Run()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool stopped, done;
        internal int startedFrame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { isDone = true; progress = 1; }
    }
}
