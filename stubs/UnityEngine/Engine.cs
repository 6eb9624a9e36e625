// Stands in for the Unity engine: the player loop (life cycle, coroutines, end-of-frame work), Instantiate's copy,
// and EngineHost, through which the start program and the tests drive the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static partial class EngineHost
    {
        public static float FrameTime = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frameCount;
        static bool endOfFrame;
        static readonly System.Diagnostics.Stopwatch wallClock = System.Diagnostics.Stopwatch.StartNew();
        static double frameEnd;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs n frames.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) { Frame(); }
        }

        /// <summary>Frames for that much game time.</summary>
        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        /// <summary>Frames until done() or until maxSeconds of frames have run.</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (done()) { return true; }
                Frame();
            }

            return done();
        }

        /// <summary>Destroys every object, clears input, coroutines and timers; Time back to 0.</summary>
        public static void Reset()
        {
            pendingDestroy.Clear();
            pendingScene = null;
            foreach (var go in objects.ToArray()) { if (go.transform.parent == null) { DestroyNow(go); } }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            touchQueue.Clear();
            touches.Clear();
            contacts.Clear();
            activeScene = new SceneManagement.Scene(-1, string.Empty);
            SceneManagement.SceneManager.ClearHandlers();
            Application.ClearHandlers();
            Time.Reset();
            frameCount = 0;
        }

        static void Frame()
        {
            frameCount++;
            NextTouches();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            var all = components.ToArray();
            foreach (var c in all)
            {
                if (!c.destroyed && !c.started && c.enabledCalled) { c.started = true; Call(c, "Start"); }
            }

            // A script's FixedUpdate is never called in this stub. Unity calls it on a fixed time
            // step, zero or more times a frame, before its physics messages.
            Contacts();
            foreach (var c in all) { if (!c.destroyed && c.started && c.enabledCalled) { Call(c, "Update"); } }
            foreach (var co in coroutines.ToArray())
            {
                var w = co.wait;
                bool ready = w is WaitForSeconds ? Time.time >= co.resumeAt
                    : w is WWW ? ((WWW)w).isDone
                    : w is Coroutine ? ((Coroutine)w).done
                    : !(w is WaitForEndOfFrame) && frameCount > co.frame;
                if (ready) { Step(co); }
            }

            foreach (var c in all) { if (!c.destroyed && c.started && c.enabledCalled) { Call(c, "LateUpdate"); } }
            endOfFrame = true;
            foreach (var co in coroutines.ToArray()) { if (co.wait is WaitForEndOfFrame && co.frame <= frameCount) { Step(co); } }
            endOfFrame = false;
            var destroy = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in destroy) { DestroyNow(o); }
            if (pendingScene != null) { LoadNow(pendingScene.Value); }
            Time.Advance();
            WWW.WaitForReplies();

            // Frames keep pace with the wall clock, as on a device, so the game's timers and the server's agree.
            frameEnd = Math.Max(frameEnd + FrameTime, wallClock.Elapsed.TotalSeconds - FrameTime);
            var ahead = frameEnd - wallClock.Elapsed.TotalSeconds;
            if (ahead > 0) { System.Threading.Thread.Sleep((int)(ahead * 1000)); }
        }

        /// <summary>
        /// The app goes to the background for that many seconds, then comes back, as on a device: OnApplicationPause(true)
        /// reaches the active scripts, no frames run while the wall clock goes on, then OnApplicationPause(false).
        /// </summary>
        public static void Background(float seconds)
        {
            // Only OnApplicationPause reaches the scripts here. On a device Unity also sends
            // OnApplicationFocus(false) and OnApplicationFocus(true) around the pause, and scripts
            // never receive those from this stub.
            foreach (var c in components.ToArray()) { if (!c.destroyed && c.enabledCalled) { Call(c, "OnApplicationPause", true); } }
            System.Threading.Thread.Sleep((int)(seconds * 1000));
            foreach (var c in components.ToArray()) { if (!c.destroyed && c.enabledCalled) { Call(c, "OnApplicationPause", false); } }
        }

        /// <summary>Resumes a coroutine until its next yield (nested enumerators run inside it).</summary>
        internal static void Step(Coroutine co)
        {
            if (co.done) { return; }
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Stop(co); return; }
            try
            {
                while (co.stack.Count > 0)
                {
                    var e = co.stack.Peek();
                    if (!e.MoveNext()) { co.stack.Pop(); continue; }
                    if (e.Current is IEnumerator) { co.stack.Push((IEnumerator)e.Current); continue; }
                    co.wait = e.Current;
                    co.frame = endOfFrame && co.wait is WaitForEndOfFrame ? frameCount + 1 : frameCount;
                    if (co.wait is WaitForSeconds) { co.resumeAt = Time.time + ((WaitForSeconds)co.wait).seconds; }
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        /// <summary>Calls a script message (Awake, Start, Update, ...) if the script declares it; exceptions are logged.</summary>
        internal static void Call(Component c, string message, params object[] args)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) { return; }
            var key = (c.GetType(), message);
            MethodInfo mi;
            if (!messages.TryGetValue(key, out mi))
            {
                for (var t = c.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.GetTypeArray(args), null);
                }

                messages[key] = mi;
            }

            if (mi == null) { return; }
            try
            {
                var r = mi.Invoke(c, args) as IEnumerator;
                if (r != null) { mb.StartCoroutine(r); }
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        /// <summary>Brings a script's Awake/OnEnable/OnDisable up to date with its active and enabled state.</summary>
        internal static void Refresh(Component c)
        {
            if (building || c.destroyed || !(c is MonoBehaviour)) { return; }
            if (!c.awoken && c.gameObject.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
            bool on = !c.destroyed && c.gameObject.activeInHierarchy && ((Behaviour)c).enabled;
            if (on && !c.enabledCalled) { c.enabledCalled = true; Call(c, "OnEnable"); }
            else if (!on && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
            if (!c.gameObject.activeInHierarchy) { coroutines.FindAll(co => co.owner == c).ForEach(Stop); }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (building) { return; }
            foreach (var c in go.components.ToArray()) { Refresh(c); }
            foreach (var t in go.transform.children.ToArray()) { RefreshTree(t.gameObject); }
        }

        static void DestroyNow(Object o)
        {
            var go = o as GameObject;
            // Destroy on a Transform is ignored silently here. Unity also refuses to destroy a
            // Transform, but it logs an error.
            if (o.destroyed || o is Transform) { return; }
            if (go == null)
            {
                var c = o as Component;
                if (c != null) { Disable(c); c.gameObject.components.Remove(c); }
                o.destroyed = true;
                return;
            }

            var list = go.GetComponentsInChildren<Transform>(true);
            foreach (var t in list) { foreach (var c in t.gameObject.components.ToArray()) { Disable(c); } }
            foreach (var t in list)
            {
                t.destroyed = t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components) { c.destroyed = true; }
            }

            if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
        }

        static void Disable(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
            if (c.awoken) { Call(c, "OnDestroy"); }
            c.destroyed = true;
            coroutines.FindAll(co => co.owner == c).ForEach(Stop);
        }

        /// <summary>
        /// Instantiate's copy: new objects and components with the original's field values; references to objects inside
        /// the original point into the copy (arrays and lists are copied too). Returns original-to-copy for every object.
        /// </summary>
        internal static Dictionary<Object, Object> Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
            {
                if (!(pair.Value is Component) || pair.Value is Transform) { continue; }
                for (var t = pair.Value.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    // This loop also redirects references held in private and non-serialized
                    // fields into the copy. Unity's Instantiate carries over serialized fields
                    // only.
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(pair.Value);
                        var nv = Remap(v, map);
                        if (!ReferenceEquals(v, nv)) { f.SetValue(pair.Value, nv); }
                    }
                }
            }

            root.transform.position = original.transform.position;
            root.transform.rotation = original.transform.rotation;
            RefreshTree(root);
            return map;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var t = (Transform)src.transform.Copy();
            typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, new List<Transform>());
            typeof(Transform).GetField("parentTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, parent);
            if (parent != null) { parent.children.Add(t); }
            var go = new GameObject(t) { active = src.active, layer = src.layer, name = src.name, tag = src.tag };
            objects.Add(go);
            map[src] = go;
            map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) { continue; }
                var copy = (Component)c.Copy();
                copy.awoken = copy.enabledCalled = copy.started = false;
                go.Attach(copy);
                map[c] = copy;
            }

            foreach (var child in src.transform.children.ToArray()) { CopyTree(child.gameObject, t, map); }
            return go;
        }

        static readonly MethodInfo CloneValue = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object found;
            if (v is Object) { return map.TryGetValue((Object)v, out found) ? found : v; }
            var array = v as Array;
            if (array != null && array.Rank == 1)
            {
                var a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++) { a.SetValue(Remap(a.GetValue(i), map), i); }
                return a;
            }

            var type = v == null ? null : v.GetType();
            if (type != null && type.IsClass && type.IsSerializable && !(v is Delegate) && !(type.Namespace ?? string.Empty).StartsWith("System"))
            {
                var copy = CloneValue.Invoke(v, null); // a serializable class outside the framework (NGUI's EventDelegate) is copied by value, its references into the copy
                for (; type != typeof(object); type = type.BaseType)
                {
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) { f.SetValue(copy, Remap(f.GetValue(copy), map)); }
                }

                return copy;
            }

            var list = v as IList;
            if (list != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) { l.Add(Remap(item, map)); }
                return l;
            }

            return v;
        }
    }
}
