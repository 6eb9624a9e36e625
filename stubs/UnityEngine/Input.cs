// Stands in for the Unity engine: touch input, the screen, the camera's screen-to-world mapping, ray casts and the
// trigger and collision messages of overlapping colliders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// At most one touch exists in a frame, because each frame takes a single touch from the
        /// queue. So touchCount is only ever 0 or 1 here, unlike a multi-touch device under Unity.
        /// </summary>
        public static int touchCount { get { return EngineHost.touches.Count; } }
        public static Touch GetTouch(int index) { return EngineHost.touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280 by 720 at 250 dpi. Unity reports the device's own size and
        /// density.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 250f; } }
        /// <summary>
        /// Setting sleepTimeout here only stores the number and does nothing to the screen. Unity
        /// applies it to the device.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public struct Ray
    {
        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        internal Vector3 origin { get; private set; }
        internal Vector3 direction { get; private set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active, enabled camera tagged "MainCamera" (else the first active, enabled camera).</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var c in EngineHost.components)
                {
                    var cam = c as Camera;
                    if (cam == null || cam.destroyed || !cam.enabled || !cam.gameObject.activeInHierarchy) { continue; }
                    if (cam.gameObject.tag == "MainCamera") { return cam; }
                    any = any ?? cam;
                }

                return any;
            }
        }

        /// <summary>Screen point (x, y) looks straight down onto the world point (x, 0, y).</summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, 1000f, position.y), new Vector3(0, -1, 0)); }

        /// <summary>
        /// The camera's position, rotation and projection play no part here, unlike in Unity. For
        /// example, world (3, 2, 5) always gives screen (3, 5) at depth 998.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return new Vector3(position.x, position.z, 1000f - position.y); }

        /// <summary>The inverse of WorldToScreenPoint: screen (x, y, depth) is world (x, 1000 - depth, y).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return new Vector3(position.x, 1000f - position.z, position.y); }
    }

    /// <summary>
    /// A collider that is not a BoxCollider gets its world box from the object's lossy scale
    /// through Box. Its shape is not followed the way Unity's physics follows it.
    /// </summary>
    public class Collider : Component
    {
        bool enabledValue = true;
        public bool enabled { get { return this.enabledValue; } set { this.enabledValue = value; } }
        public bool isTrigger { get; set; }

        /// <summary>World box: a unit cube at the position unless the collider says otherwise.</summary>
        internal virtual void Box(out Vector3 center, out Vector3 size) { center = this.transform.position; size = this.transform.lossyScale; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void Box(out Vector3 worldCenter, out Vector3 worldSize)
        {
            worldCenter = this.transform.TransformPoint(this.center);
            var h = Vector3.Scale(this.size, this.transform.lossyScale);
            var r = this.transform.rotation;
            Vector3 a = r * new Vector3(h.x, 0, 0), b = r * new Vector3(0, h.y, 0), c = r * new Vector3(0, 0, h.z);
            // The rotated box is widened to its axis-aligned bounds, where Unity uses the exact
            // oriented box. A unit cube turned 45° about y spans about 1.414 on x and z here, so
            // rays and overlaps can hit its empty corners.
            worldSize = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
        }
    }

    /// <summary>
    /// Rigidbody does nothing here: no gravity, velocity or motion as in Unity. In the contact code
    /// it only decides which collider pairs may send messages.
    /// </summary>
    public class Rigidbody : Component { }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return this.gameObject.transform; } }
    }

    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", string.Empty, "Water", "UI", string.Empty, string.Empty,
            "NGUI", "Building", "Floor", "Pin", "FriendPin", "Obstacle", "LandingPlace", "CameraMovement", "SelectedBuilding", "PlaceIndicator", "Unit" };

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName); }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, ~(1 << 2)); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

        /// <summary>The nearest active, enabled collider on the masked layers whose world box the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            foreach (var c in EngineHost.components)
            {
                var col = c as Collider;
                if (col == null || col.destroyed || !col.enabled || !col.gameObject.activeInHierarchy || (layerMask & (1 << col.gameObject.layer)) == 0) { continue; }
                Vector3 center, size;
                col.Box(out center, out size);
                // Because near starts at 0, a ray whose origin lies inside a box hits it at
                // distance 0, at the origin. Unity's raycasts do not detect colliders they start
                // inside.
                float near = 0, far = float.PositiveInfinity;
                if (!Slab(ray.origin.x, ray.direction.x, center.x, size.x, ref near, ref far)
                    || !Slab(ray.origin.y, ray.direction.y, center.y, size.y, ref near, ref far)
                    || !Slab(ray.origin.z, ray.direction.z, center.z, size.z, ref near, ref far) || near > best) { continue; }
                best = near;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = col };
            }

            return hitInfo.collider != null;
        }

        static bool Slab(float o, float d, float c, float size, ref float near, ref float far)
        {
            float min = c - size / 2, max = c + size / 2;
            if (Math.Abs(d) < 1e-8f) { return o >= min && o <= max; }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public static partial class EngineHost
    {
        static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// The physics step's messages, before Update: two active colliders, at least one with a Rigidbody on its object or a
        /// parent (and not the same one), whose world boxes start to overlap send OnTriggerEnter (one of them a trigger) or
        /// OnCollisionEnter to the scripts of both objects; OnTriggerExit when they part. A collider that is gone or off leaves
        /// without a message.
        /// </summary>
        static void Contacts()
        {
            var live = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (var c in components)
            {
                var col = c as Collider;
                if (col == null || col.destroyed || !col.enabled || !col.gameObject.activeInHierarchy) { continue; }
                live.Add(col);
                bodies.Add(col.GetComponentInParent<Rigidbody>());
            }

            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !Overlap(live[i], live[j])) { continue; }
                    var pair = new KeyValuePair<Collider, Collider>(live[i], live[j]);
                    now.Add(pair);
                    if (!contacts.Contains(pair)) { Touch(pair, true); }
                }
            }

            foreach (var pair in contacts)
            {
                if (!now.Contains(pair) && pair.Key && pair.Value && pair.Key.enabled && pair.Value.enabled && pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                {
                    Touch(pair, false);
                }
            }

            contacts = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca, sa, cb, sb;
            a.Box(out ca, out sa);
            b.Box(out cb, out sb);
            return Math.Abs(ca.x - cb.x) * 2 < sa.x + sb.x && Math.Abs(ca.y - cb.y) * 2 < sa.y + sb.y && Math.Abs(ca.z - cb.z) * 2 < sa.z + sb.z;
        }

        static void Touch(KeyValuePair<Collider, Collider> pair, bool enter)
        {
            Collider a = pair.Key, b = pair.Value;
            // Unity also sends OnTriggerStay, OnCollisionStay and OnCollisionExit. Scripts never
            // receive any of these from this stub.
            if (a.isTrigger || b.isTrigger)
            {
                Send(a.gameObject, enter ? "OnTriggerEnter" : "OnTriggerExit", b);
                Send(b.gameObject, enter ? "OnTriggerEnter" : "OnTriggerExit", a);
            }
            else if (enter)
            {
                Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
            }
        }

        /// <summary>Calls the message, with its one argument, on each script of the object that declares it.</summary>
        static void Send(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour)) { continue; }
                for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    // The lookup only finds a method with one parameter that fits the argument.
                    // Unity also calls OnCollisionEnter when it is declared with no parameter, and
                    // such a method is never called here.
                    var mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { arg.GetType() }, null);
                    if (mi == null) { continue; }
                    try { mi.Invoke(c, new[] { arg }); } catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                    break;
                }
            }
        }

        internal static readonly List<Touch> touches = new List<Touch>();
        static readonly Queue<Touch?> touchQueue = new Queue<Touch?>();

        /// <summary>Queues a touch: Began, then Ended, one phase a frame.</summary>
        public static void Tap(float x, float y)
        {
            Push(x, y, TouchPhase.Began);
            Push(x, y, TouchPhase.Ended);
        }

        /// <summary>Queues Began, Stationary frames for the seconds given, then Ended.</summary>
        public static void Hold(float x, float y, float seconds)
        {
            Push(x, y, TouchPhase.Began);
            for (float t = 0; t < seconds; t += FrameTime) { Push(x, y, TouchPhase.Stationary); }
            Push(x, y, TouchPhase.Ended);
        }

        /// <summary>Queues Began at (x1, y1), Moved frames towards (x2, y2), then Ended there.</summary>
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            const int Steps = 10;
            Push(x1, y1, TouchPhase.Began);
            for (int i = 1; i <= Steps; i++) { Push(x1 + (x2 - x1) * i / Steps, y1 + (y2 - y1) * i / Steps, TouchPhase.Moved); }
            Push(x2, y2, TouchPhase.Ended);
        }

        static void Push(float x, float y, TouchPhase phase) { touchQueue.Enqueue(new Touch { position = new Vector2(x, y), phase = phase }); }

        static void NextTouches()
        {
            touches.Clear();
            var t = touchQueue.Count > 0 ? touchQueue.Dequeue() : null;
            if (t != null) { touches.Add(t.Value); }
        }
    }
}
