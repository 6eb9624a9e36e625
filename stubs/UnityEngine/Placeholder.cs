// Skeleton of the Unity engine stand-in (filled by the engine work).
namespace UnityEngine
{
    public class Object { }
    public class Component : Object { public GameObject gameObject; public Transform transform; }
    public class Behaviour : Component { public bool enabled; }
    public class MonoBehaviour : Behaviour { }
    public sealed class GameObject : Object { }
    public class Transform : Component { }
    public struct Vector2 { public float x, y; }
    public struct Vector3 { public float x, y, z; }
    public struct Vector4 { public float x, y, z, w; }
    public struct Color { public float r, g, b, a; }
    public struct Rect { }
    public struct RaycastHit { }
    public class Texture : Object { }
    public class Shader : Object { }
    public class Material : Object { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class ParticleSystem : Component { }
    public class Animation : Behaviour { }
    public class Animator : Behaviour { }
    public class AudioSource : Behaviour { }
    public class AudioClip : Object { }
    public class Light : Behaviour { }
    public class TextMesh : Component { }
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class Collision { }
    public sealed class WWWForm { }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public sealed class SerializeField : System.Attribute { }
    public sealed class ExecuteInEditMode : System.Attribute { }
    public sealed class AddComponentMenu : System.Attribute { public AddComponentMenu(string menuName) { } }
}
namespace UnityEngine.SceneManagement
{
    public struct Scene { }
    public enum LoadSceneMode { Single, Additive }
}
namespace UnityEngine
{
    public static class Random { }
    public static class Debug { }
}
namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.Purchasing { public class Product { } }
