// A node of the JSON tree that loadables, achievements and saves read and write. Values are kept
// as text. Reading a missing key gives a node that equals null and joins the tree when written.
using System.Collections.Generic;
using System.Text;

namespace Util {
  public abstract class JsonNode {
    public virtual JsonNode this[string key] {
      get { return null; }
      set { }
    }

    public virtual int Count {
      get { return 0; }
    }

    public virtual IEnumerable<JsonNode> Children {
      get { yield break; }
    }

    public virtual IEnumerable<string> Keys {
      get { yield break; }
    }

    public virtual bool ContainsKey(string key) {
      return false;
    }

    public virtual void Add(JsonNode item) {
    }

    /// <summary>
    /// False when the text is missing or is not "True"/"False" (any case).
    /// </summary>
    public bool AsBool {
      get {
        bool result;
        return bool.TryParse(getText(), out result) && result;
      }
      set { setText(value.ToString()); }
    }

    /// <summary>
    /// 0 when the text is missing or is not a uint.
    /// </summary>
    public uint AsUInt {
      get {
        uint result;
        uint.TryParse(getText(), out result);
        return result;
      }
      set { setText(value.ToString()); }
    }

    /// <summary>
    /// Null when this node is not an array.
    /// </summary>
    public JsonArray AsArray {
      get { return this as JsonArray; }
    }

    /// <summary>
    /// The text of a value node; null for objects, arrays and JSON null.
    /// </summary>
    internal virtual string getText() {
      return null;
    }

    internal virtual void setText(string text) {
    }

    internal virtual bool isNull() {
      return false;
    }

    internal abstract void write(StringBuilder sb, bool multiLine, int depth);

    /// <summary>
    /// Compact JSON on one line.
    /// </summary>
    public override string ToString() {
      StringBuilder sb = new StringBuilder();
      write(sb, false, 0);
      return sb.ToString();
    }

    /// <summary>
    /// JSON with one member per line, indented by two spaces per level.
    /// </summary>
    public string ToMultiLineString() {
      StringBuilder sb = new StringBuilder();
      write(sb, true, 0);
      return sb.ToString();
    }

    public static implicit operator JsonNode(string text) {
      return new JsonValue(text);
    }

    public static implicit operator string(JsonNode node) {
      return ReferenceEquals(node, null) ? null : node.getText();
    }

    /// <summary>
    /// Against null: true for no node, a missing key or JSON null. Against text: true for a value
    /// node holding that text.
    /// </summary>
    public static bool operator ==(JsonNode node, string text) {
      if (text == null) {
        return ReferenceEquals(node, null) || node.isNull();
      }
      return (string)node == text;
    }

    public static bool operator !=(JsonNode node, string text) {
      return !(node == text);
    }
  }
}
