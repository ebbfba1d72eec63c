// A JSON object; members keep the order in which their keys were first set.
using System.Collections.Generic;
using System.Text;

namespace Util {
  internal class JsonClass : JsonNode {
    private readonly List<string> keys_ = new List<string>();
    /// <summary>
    /// keys_ holds the order and members_ holds the values, and the setter keeps both with the same
    /// keys.
    /// </summary>
    private readonly Dictionary<string, JsonNode> members_ = new Dictionary<string, JsonNode>();

    public override JsonNode this[string key] {
      get {
        JsonNode member;
        // A new JsonLazyNode is returned for a missing key and is not stored. It joins this object
        // only when a value is written through it.
        return members_.TryGetValue(key, out member) ? member : new JsonLazyNode(this, key);
      }
      set {
        // Setting an existing key again replaces its value but keeps its first position.
        if (!members_.ContainsKey(key)) {
          keys_.Add(key);
        }
        members_[key] = value;
      }
    }

    public override int Count {
      get { return members_.Count; }
    }

    public override IEnumerable<JsonNode> Children {
      get {
        foreach (string key in keys_) {
          yield return members_[key];
        }
      }
    }

    public override IEnumerable<string> Keys {
      get { return keys_; }
    }

    public override bool ContainsKey(string key) {
      return members_.ContainsKey(key);
    }

    /// <summary>
    /// Uses the same layout as arrays. Multi-line mode writes ": " between key and value, and
    /// compact mode writes ":".
    /// </summary>
    internal override void write(StringBuilder sb, bool multiLine, int depth) {
      sb.Append('{');
      for (int i = 0; i < keys_.Count; ++i) {
        if (i > 0) {
          sb.Append(',');
        }
        Json.WriteNewLine(sb, multiLine, depth + 1);
        Json.WriteString(sb, keys_[i]);
        sb.Append(multiLine ? ": " : ":");
        Json.Write(sb, members_[keys_[i]], multiLine, depth + 1);
      }
      if (keys_.Count > 0) {
        Json.WriteNewLine(sb, multiLine, depth);
      }
      sb.Append('}');
    }
  }
}
