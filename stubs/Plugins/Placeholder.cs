// Skeleton of the plug-in stand-ins (filled by the plug-in work).
public interface IJsonResult { JsonObject ToObject(); JsonArray ToArray(); }
public class JsonObject : System.Collections.Hashtable, IJsonResult { public JsonObject ToObject() { return this; } public JsonArray ToArray() { return null; } }
public class JsonArray : System.Collections.ArrayList, IJsonResult { public JsonObject ToObject() { return null; } public JsonArray ToArray() { return this; } }
namespace Unity.IO.Compression
{
    public class DeflateInput { }
    public class OutputBuffer { }
}
