// Stands in for the Unity engine: objects, game objects, components, the transform tree and scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public string name
        {
            get { var c = this as Component; return c != null ? c.gameObject.objectName : this.objectName; }
            set { var c = this as Component; if (c != null) { c.gameObject.objectName = value; } else { this.objectName = value; } }
        }

        /// <summary>Destroyed objects compare equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && this.destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return this.name + " (" + this.GetType().FullName + ")"; }

        internal Object Copy() { return (Object)this.MemberwiseClone(); }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) { EngineHost.pendingDestroy.Add(obj); } }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) { go.keep = true; }
        }

        /// <summary>A deep copy of the object, its children and components, placed at the root.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // For objects other than game objects and components this is a shallow
            // MemberwiseClone, so a copied Material shares its color and scale dictionaries with
            // the original, whereas Unity's Instantiate gives an independent copy.
            if (go == null) { return (T)original.Copy(); }
            var map = EngineHost.Clone(go);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;
        int layerValue;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            this.Attach(new Transform());
            EngineHost.objects.Add(this);
        }

        internal GameObject(Transform transform) { this.Attach(transform); }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is accepted in this stub; Unity only allows layers 0 to 31 and reports an error
        /// for others.
        /// </summary>
        public int layer { get { return this.layerValue; } set { this.layerValue = value; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return this.active; } }
        public bool activeInHierarchy { get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); } }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform) { this.transform = (Transform)c; this.components.Insert(0, c); }
            else { this.components.Add(c); EngineHost.components.Add(c); }
        }

        public void SetActive(bool value)
        {
            if (this.active == value) { return; }
            this.active = value;
            EngineHost.RefreshTree(this);
        }

        /// <summary>Active objects only; "a/b" finds b whose parent is named a.</summary>
        public static GameObject Find(string name)
        {
            var path = name.Trim('/').Split('/');
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) { continue; }
                var t = go.transform;
                int i = path.Length - 1;
                while (i >= 0 && t != null && t.name == path[i]) { t = t.parent; i--; }
                if (i < 0 && (!name.StartsWith("/") || t == null)) { return go; }
            }

            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            this.Attach(c);
            EngineHost.Refresh(c);
            return c;
        }

        public T GetComponent<T>() { return this.transform.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return this.transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return this.transform.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return this.transform.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Component : Object
    {
        internal bool awoken, enabledCalled, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return this.gameObject.transform; } }

        public T GetComponent<T>()
        {
            foreach (var c in this.gameObject.components)
            {
                if (c is T && !c.destroyed) { return (T)(object)c; }
            }

            return default(T);
        }

        /// <summary>Depth first: the object itself, active or not, then its active children (their own flag), as Unity searches.</summary>
        public T GetComponentInChildren<T>()
        {
            var own = this.GetComponent<T>();
            foreach (var child in this.transform.children.ToArray())
            {
                if (own != null) { return own; }
                if (child.gameObject.activeSelf && !child.destroyed) { own = child.GetComponentInChildren<T>(); }
            }

            return own;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            this.transform.Collect(list, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = this.transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) { continue; }
                var c = t.GetComponent<T>();
                if (c != null) { return c; }
            }

            return default(T);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return this.enabledValue; }
            set { this.enabledValue = value; EngineHost.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the first step now; the rest in the frames, as its yields say.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }

            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineHost.coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition { get { return this.localPositionValue; } set { this.localPositionValue = value; } }
        public Quaternion localRotation { get { return this.localRotationValue; } set { this.localRotationValue = Safe(value); } }
        public Vector3 localScale { get { return this.localScaleValue; } set { this.localScaleValue = value; } }
        public Vector3 localEulerAngles { get { return this.localRotationValue.eulerAngles; } set { this.localRotationValue = Quaternion.Euler(value.x, value.y, value.z); } }
        public Transform parent { get { return this.parentTransform; } set { this.SetParent(value); } }
        public Transform root { get { return this.parentTransform == null ? this : this.parentTransform.root; } }
        public Vector3 forward { get { return this.rotation * Vector3.forward; } }

        internal Vector3 lossyScale { get { return this.parentTransform == null ? this.localScaleValue : Vector3.Scale(this.parentTransform.lossyScale, this.localScaleValue); } }

        public Vector3 position
        {
            get { return this.parentTransform == null ? this.localPositionValue : this.parentTransform.TransformPoint(this.localPositionValue); }
            set { this.localPositionValue = this.parentTransform == null ? value : this.parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.parentTransform == null ? this.localRotationValue : this.parentTransform.rotation * this.localRotationValue; }
            set { this.localRotationValue = this.parentTransform == null ? Safe(value) : Quaternion.Inverse(this.parentTransform.rotation) * Safe(value); }
        }

        /// <summary>Like the engine, a zero quaternion (default(Quaternion), new Quaternion()) is taken as no rotation.</summary>
        static Quaternion Safe(Quaternion q) { return q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q; }

        public Vector3 eulerAngles
        {
            get { return this.rotation.eulerAngles; }
            set { this.rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        internal Vector3 TransformPoint(Vector3 p) { return this.position + this.rotation * Vector3.Scale(this.lossyScale, p); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = this.lossyScale;
            var v = Quaternion.Inverse(this.rotation) * (p - this.position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        /// <summary>Keeps the world position, rotation and scale, like Unity.</summary>
        public void SetParent(Transform newParent)
        {
            for (var t = newParent; t != null; t = t.parentTransform) { if (t == this) { return; } }
            Vector3 p = this.position, s = this.lossyScale;
            Quaternion r = this.rotation;
            if (this.parentTransform != null) { this.parentTransform.children.Remove(this); }
            this.parentTransform = newParent;
            if (newParent != null) { newParent.children.Add(this); }
            this.position = p;
            this.rotation = r;
            var ps = newParent == null ? Vector3.one : newParent.lossyScale;
            this.localScaleValue = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
            EngineHost.RefreshTree(this.gameObject);
        }

        /// <summary>A child by name, or a path of names ("a/b"); inactive children included.</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part && !c.destroyed);
                if (t == null) { return null; }
            }

            return t;
        }

        public Transform FindChild(string name) { return this.Find(name); }

        public void Translate(Vector3 translation) { this.position += this.rotation * translation; }
        public void Translate(float x, float y, float z) { this.Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { this.localRotationValue = this.localRotationValue * Quaternion.AngleAxis(angle, axis); }
        public void LookAt(Vector3 worldPosition) { this.LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { this.rotation = Quaternion.LookRotation(worldPosition - this.position, worldUp); }

        internal void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !this.gameObject.activeInHierarchy) { return; }
            foreach (var c in this.gameObject.components)
            {
                if (c is T && !c.destroyed) { list.Add((T)(object)c); }
            }

            foreach (var child in this.children.ToArray()) { child.Collect(list, includeInactive); }
        }
    }
}
