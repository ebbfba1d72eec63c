// What reading a missing key gives: it reads as an empty object and equals null. Setting a
// member adds it to its parent under that key; setting AsBool/AsUInt adds a value there instead.
namespace Util {
  internal class JsonLazyNode : JsonClass {
    private JsonNode parent_;
    private readonly string key_;

    public JsonLazyNode(JsonNode parent, string key) {
      parent_ = parent;
      key_ = key;
    }

    public override JsonNode this[string key] {
      get { return base[key]; }
      set {
        if (parent_ != null) {
          parent_[key_] = this;
          parent_ = null;
        }
        base[key] = value;
      }
    }

    internal override void setText(string text) {
      if (parent_ != null) {
        parent_[key_] = new JsonValue(text);
      }
    }

    internal override bool isNull() {
      return parent_ != null;
    }
  }
}
