// Stand-in for SimpleJSON: JSON.Parse and the node members the game reads, over System.Text.Json. As in
// SimpleJSON, a missing key gives an empty node, whose AsArray is an empty array.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json) => new(JsonNode.Parse(json));
    }

    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) => this.node = node;

        public JSONNode this[string key] => new(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);
        public JSONNode this[int index] => new(node is JsonArray a && index < a.Count ? a[index] : null);
        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;
        /// <summary>
        /// For an object or a plain value this gives an empty array, whereas SimpleJSON's AsArray
        /// gives null there.
        /// </summary>
        public JSONArray AsArray => new(node as JsonArray ?? new JsonArray());
        public string Value => node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : "";

        public static implicit operator string(JSONNode node) => node?.Value;

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => (node switch
        {
            JsonArray a => a.Select(v => new KeyValuePair<string, JSONNode>("", new JSONNode(v))),
            JsonObject o => o.Select(p => new KeyValuePair<string, JSONNode>(p.Key, new JSONNode(p.Value))),
            _ => Enumerable.Empty<KeyValuePair<string, JSONNode>>(),
        }).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonArray array) : base(array) { }
    }
}
