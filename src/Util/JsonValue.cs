// A JSON leaf: a string, or the text of a number or boolean, or null for JSON null.
using System.Text;

namespace Util {
  internal class JsonValue : JsonNode {
    private string text_;

    public JsonValue(string text) {
      text_ = text;
    }

    internal override string getText() {
      return text_;
    }

    internal override void setText(string text) {
      text_ = text;
    }

    internal override bool isNull() {
      return text_ == null;
    }

    internal override void write(StringBuilder sb, bool multiLine, int depth) {
      if (text_ == null) {
        sb.Append("null");
      } else {
        Json.WriteString(sb, text_);
      }
    }
  }
}
