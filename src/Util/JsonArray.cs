// A JSON array.
using System.Collections.Generic;
using System.Text;

namespace Util {
  public class JsonArray : JsonNode {
    private readonly List<JsonNode> items_ = new List<JsonNode>();

    public JsonNode this[int index] {
      get { return items_[index]; }
    }

    public override int Count {
      get { return items_.Count; }
    }

    public override IEnumerable<JsonNode> Children {
      get { return items_; }
    }

    public override void Add(JsonNode item) {
      items_.Add(item);
    }

    /// <summary>
    /// Elements are separated by commas. In multi-line mode each element goes on its own line,
    /// indented one level deeper. The closing newline is written only when there are items, so an
    /// empty array stays "[]". Two items at depth 0 give "[", "  a,", "  b", "]".
    /// </summary>
    internal override void write(StringBuilder sb, bool multiLine, int depth) {
      sb.Append('[');
      for (int i = 0; i < items_.Count; ++i) {
        if (i > 0) {
          sb.Append(',');
        }
        Json.WriteNewLine(sb, multiLine, depth + 1);
        // A null item reference is written as null.
        Json.Write(sb, items_[i], multiLine, depth + 1);
      }
      if (items_.Count > 0) {
        Json.WriteNewLine(sb, multiLine, depth);
      }
      sb.Append(']');
    }
  }
}
