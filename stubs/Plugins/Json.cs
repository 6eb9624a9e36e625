// Stand-in for the small third-party JSON library the game uses (Json, IJsonResult, JsonObject, JsonArray).
// Written from its callers in src (NetworkController, UnlockedItemsController, NetworkFunctions*) and the game-server stand-in.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>A decoded JSON value: an object or an array.</summary>
public interface IJsonResult
{
    JsonObject ToObject();
    JsonArray ToArray();
}

/// <summary>A JSON object: keys are strings, values are JsonObject, JsonArray, string, bool, int, long, double or null.</summary>
public class JsonObject : Hashtable, IJsonResult
{
    public JsonObject ToObject() { return this; }
    public JsonArray ToArray() { return null; }

    /// <summary>The value as an int; null when the key is missing or null. Numbers of other types and numeric strings are converted.</summary>
    public int? GetInt(object field) { var v = this[field]; return v == null ? (int?)null : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
    public double? GetDouble(object field) { var v = this[field]; return v == null ? (double?)null : Convert.ToDouble(v, CultureInfo.InvariantCulture); }
    public bool? GetBool(object field) { var v = this[field]; return v == null ? (bool?)null : Convert.ToBoolean(v, CultureInfo.InvariantCulture); }
    public string GetString(object field) { var v = this[field]; return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture); }
    public JsonObject GetObject(object field) { return this[field] as JsonObject; }
    public JsonArray GetArray(object field) { return this[field] as JsonArray; }
}

/// <summary>A JSON array.</summary>
public class JsonArray : ArrayList, IJsonResult
{
    public JsonObject ToObject() { return null; }
    public JsonArray ToArray() { return this; }
}

/// <summary>Decodes and encodes JSON text.</summary>
public static class Json
{
    /// <summary>When true, Decode rejects text that has anything but white space after the value.</summary>
    public static bool STRICT;

    /// <summary>Decodes an object or array; null when the text is not valid JSON.</summary>
    public static IJsonResult Decode(string text)
    {
        if (text == null) return null;
        try
        {
            int i = 0;
            var result = ParseValue(text, ref i) as IJsonResult;
            SkipSpace(text, ref i);
            return STRICT && i < text.Length ? null : result;
        }
        catch (FormatException) { return null; }
    }

    public static string Encode(object value)
    {
        var sb = new StringBuilder();
        Write(sb, value);
        return sb.ToString();
    }

    private static void SkipSpace(string s, ref int i)
    {
        while (i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\n' || s[i] == '\r')) i++;
    }

    private static char Next(string s, ref int i)
    {
        SkipSpace(s, ref i);
        if (i >= s.Length) throw new FormatException("Unexpected end of JSON text");
        return s[i];
    }

    private static void Expect(string s, ref int i, char c)
    {
        if (Next(s, ref i) != c) throw new FormatException("Expected '" + c + "' at " + i);
        i++;
    }

    private static object ParseValue(string s, ref int i)
    {
        char c = Next(s, ref i);
        if (c == '{')
        {
            var obj = new JsonObject();
            i++;
            if (Next(s, ref i) == '}') { i++; return obj; }
            while (true)
            {
                if (Next(s, ref i) != '"') throw new FormatException("Expected a key at " + i);
                string key = ParseString(s, ref i);
                Expect(s, ref i, ':');
                obj[key] = ParseValue(s, ref i);
                if (Next(s, ref i) == '}') { i++; return obj; }
                Expect(s, ref i, ',');
            }
        }
        if (c == '[')
        {
            var arr = new JsonArray();
            i++;
            if (Next(s, ref i) == ']') { i++; return arr; }
            while (true)
            {
                arr.Add(ParseValue(s, ref i));
                if (Next(s, ref i) == ']') { i++; return arr; }
                Expect(s, ref i, ',');
            }
        }
        if (c == '"') return ParseString(s, ref i);
        if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber(s, ref i);
        if (Word(s, ref i, "true")) return true;
        if (Word(s, ref i, "false")) return false;
        if (Word(s, ref i, "null")) return null;
        throw new FormatException("Unexpected character at " + i);
    }

    private static bool Word(string s, ref int i, string word)
    {
        if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
        i += word.Length;
        return true;
    }

    private static string ParseString(string s, ref int i)
    {
        var sb = new StringBuilder();
        i++;
        while (true)
        {
            if (i >= s.Length) throw new FormatException("Unterminated string");
            char c = s[i++];
            if (c == '"') return sb.ToString();
            if (c != '\\') { sb.Append(c); continue; }
            if (i >= s.Length) throw new FormatException("Unterminated string");
            c = s[i++];
            switch (c)
            {
                case '"': case '\\': case '/': sb.Append(c); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    int code;
                    if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        throw new FormatException("Bad \\u escape at " + i);
                    sb.Append((char)code);
                    i += 4;
                    break;
                default: throw new FormatException("Bad escape at " + i);
            }
        }
    }

    private static object ParseNumber(string s, ref int i)
    {
        int start = i;
        bool whole = true;
        if (s[i] == '-') i++;
        int digits = i;
        while (i < s.Length && char.IsDigit(s[i])) i++;
        if (i == digits) throw new FormatException("Bad number at " + start);
        if (i < s.Length && s[i] == '.')
        {
            whole = false;
            digits = ++i;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i == digits) throw new FormatException("Bad number at " + start);
        }
        if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
        {
            whole = false;
            i++;
            if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
            digits = i;
            while (i < s.Length && char.IsDigit(s[i])) i++;
            if (i == digits) throw new FormatException("Bad number at " + start);
        }
        string text = s.Substring(start, i - start);
        int n;
        long l;
        if (whole && int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)) return n;
        if (whole && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) return l;
        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    private static void Write(StringBuilder sb, object value)
    {
        if (value == null) { sb.Append("null"); return; }
        if (value is string) { WriteString(sb, (string)value); return; }
        if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
        if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry e in (IDictionary)value)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                sb.Append(':');
                Write(sb, e.Value);
            }
            sb.Append('}');
            return;
        }
        if (value is IList)
        {
            sb.Append('[');
            for (int k = 0; k < ((IList)value).Count; k++)
            {
                if (k > 0) sb.Append(',');
                Write(sb, ((IList)value)[k]);
            }
            sb.Append(']');
            return;
        }
        if (value is double) { sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
        if (value is float) { sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
        var code = Convert.GetTypeCode(value);
        if (code >= TypeCode.SByte && code <= TypeCode.Decimal && !(value is Enum)) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
        throw new ArgumentException("Cannot encode " + value.GetType() + " as JSON");
    }

    private static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
