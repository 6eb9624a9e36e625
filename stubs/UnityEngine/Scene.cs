// Stands in for the Unity engine: scenes (SceneManager) and the scene building that the start program registers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only the build index and name are kept here; Unity's Scene also offers members such as path,
    /// isLoaded and the root objects.
    /// </summary>
    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public int buildIndex { get; private set; }
        public string name { get; private set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return EngineHost.activeScene; }

        /// <summary>Loads at the end of the current frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { EngineHost.pendingScene = sceneBuildIndex; }

        /// <summary>
        /// Only an exact match on the registered name is found here, whereas Unity also accepts the
        /// scene's path.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var s in EngineHost.scenes)
            {
                if (s.Value.Key == sceneName) { LoadScene(s.Key); return; }
            }

            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>
        /// Every load reports LoadSceneMode.Single here because the stub has no additive load,
        /// whereas Unity passes the mode that the scene was loaded with.
        /// </summary>
        internal static void Raise(Scene scene)
        {
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((Action<Scene, LoadSceneMode>)handler)(scene, LoadSceneMode.Single);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        internal static void ClearHandlers() { sceneLoaded = null; }
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static int? pendingScene;
        /// <summary>
        /// Before the first load, the active scene here has build index -1 and an empty name, while
        /// Unity starts with a loaded scene already active.
        /// </summary>
        internal static Scene activeScene = new Scene(-1, string.Empty);
        internal static bool building;
        static readonly List<Component> sceneAdded = new List<Component>();

        /// <summary>The builder composes scene buildIndex (name) when SceneManager.LoadScene asks for it.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        /// <summary>For builders: AddComponent; after the builder its null scene references are filled.</summary>
        public static T AddSceneComponent<T>(GameObject go) where T : Component
        {
            var c = go.AddComponent<T>();
            sceneAdded.Add(c);
            return c;
        }

        static void LoadNow(int index)
        {
            pendingScene = null;
            KeyValuePair<string, Action> scene;
            if (!scenes.TryGetValue(index, out scene))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }

            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) { DestroyNow(go); }
            }

            activeScene = new Scene(index, scene.Key);
            building = true;
            sceneAdded.Clear();
            try
            {
                scene.Value();
                foreach (var c in sceneAdded.ToArray()) { Fill(c, 0); }
            }
            finally
            {
                building = false;
            }

            foreach (var c in components.ToArray()) { Refresh(c); }
            SceneManager.Raise(activeScene);
        }

        /// <summary>Fills the null public/[SerializeField] object and string fields of a scene component (see ENGINE_API.md).</summary>
        static void Fill(Component c, int depth)
        {
            for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) { continue; }
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType())) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0])) { f.SetValue(c, Activator.CreateInstance(ft)); }
                    else if (typeof(Object).IsAssignableFrom(ft)) { f.SetValue(c, Placeholder(c, f.Name, ft, depth)); }
                    else if (ft == typeof(string)) { f.SetValue(c, string.Empty); } // the serializer leaves no string null
                }
            }
        }

        static Object Placeholder(Component owner, string name, Type type, int depth)
        {
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                var go = new GameObject(name);
                go.transform.parent = owner.transform;
                return type == typeof(GameObject) ? (Object)go : go.transform;
            }

            if (!typeof(Component).IsAssignableFrom(type)) { return type.IsAbstract || type == typeof(Object) ? null : (Object)Activator.CreateInstance(type, true); }
            var own = sceneAdded.Find(x => x.GetType() == type);
            if (own != null || type.IsAbstract || depth >= 3 || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) { return own; }
            var holder = new GameObject(name);
            holder.transform.parent = owner.transform;
            for (var t = type; t != null; t = t.BaseType)
            {
                const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                if (t.GetField("SP", Static) != null || t.GetProperty("SP", Static) != null || t.GetField("Instance", Static) != null || t.GetProperty("Instance", Static) != null) { holder.SetActive(false); }
            }

            var pc = holder.AddComponent(type);
            Fill(pc, depth + 1);
            return pc;
        }
    }
}
