// Stand-in for JSONObject (Defective Studios): a JSON tree, parsed and printed with Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { OBJECT }

    readonly JToken token;

    // The value of a string node.
    public string str;

    // An empty object node (OBJECT is the one kind asked for).
    public JSONObject(Type t)
    {
        token = new JObject();
    }

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
        : this(JToken.Parse(str)) { }

    JSONObject(JToken token)
    {
        this.token = token;
        if (token.Type == JTokenType.String) str = (string)token;
    }

    public JSONObject GetField(string name)
    {
        JObject o = token as JObject;
        JToken v = o == null ? null : o[name];
        return v == null ? null : new JSONObject(v);
    }

    public void AddField(string name, bool val) { ((JObject)token)[name] = val; }

    public void AddField(string name, string val) { ((JObject)token)[name] = val; }

    // The object's fields whose values are not objects or arrays, as strings.
    public Dictionary<string, string> ToDictionary()
    {
        JObject o = token as JObject;
        if (o == null) return null;
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (JProperty p in o.Properties())
        {
            if (p.Value is JValue) result[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
        }
        return result;
    }

    public string Print() { return token.ToString(Formatting.None); }
}
