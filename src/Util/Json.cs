// Creates and parses JsonNode trees. Parse reads what ToString and ToMultiLineString write;
// numbers, true and false are kept as their text, and null becomes a node equal to null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Util {
  public static class Json {
    /// <summary>
    /// A new empty object.
    /// </summary>
    public static JsonNode Create() {
      return new JsonClass();
    }

    /// <summary>
    /// An empty object when the text holds no value (an absent data file); throws FormatException
    /// on malformed text.
    /// </summary>
    public static JsonNode Parse(string text) {
      JsonNode result = null;
      foreach (JsonNode node in IterativeParse(text)) {
        result = node;
      }
      return result;
    }

    /// <summary>
    /// Parses step by step: yields null after each closed object or array, then the finished root
    /// as the last item.
    /// </summary>
    public static IEnumerable<JsonNode> IterativeParse(string text) {
      List<JsonNode> open = new List<JsonNode>();
      JsonNode root = null;
      string key = null;
      int pos = 0;
      while ((pos = SkipWhiteSpace(text, pos)) < text.Length) {
        char c = text[pos];
        if (c == ',' || c == ':') {
          ++pos;
          continue;
        }
        if (c == '}' || c == ']') {
          if (open.Count == 0) {
            throw new FormatException("JSON: unexpected '" + c + "' at " + pos);
          }
          open.RemoveAt(open.Count - 1);
          ++pos;
          yield return null;
          continue;
        }

        JsonNode parent = open.Count > 0 ? open[open.Count - 1] : null;
        JsonNode node;
        if (c == '{') {
          node = new JsonClass();
          ++pos;
        } else if (c == '[') {
          node = new JsonArray();
          ++pos;
        } else if (c == '"') {
          string str = ReadString(text, ref pos);
          if (key == null && parent is JsonClass) {
            key = str;
            continue;
          }
          node = new JsonValue(str);
        } else {
          string token = ReadToken(text, ref pos);
          node = new JsonValue(token == "null" ? null : token);
        }

        if (parent == null) {
          root = node;
        } else if (parent is JsonArray) {
          parent.Add(node);
        } else {
          parent[key] = node;
          key = null;
        }
        if (!(node is JsonValue)) {
          open.Add(node);
        }
      }
      if (open.Count > 0) {
        throw new FormatException("JSON: unclosed object or array at the end of the text");
      }
      yield return root ?? Create();
    }

    private static int SkipWhiteSpace(string text, int pos) {
      while (pos < text.Length && char.IsWhiteSpace(text[pos])) {
        ++pos;
      }
      return pos;
    }

    /// <summary>
    /// A bare token (number, true, false, null) runs up to white space or a delimiter.
    /// </summary>
    private static string ReadToken(string text, ref int pos) {
      int start = pos;
      while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && ",:]}".IndexOf(text[pos]) < 0) {
        ++pos;
      }
      return text.Substring(start, pos - start);
    }

    /// <summary>
    /// pos is on the opening quote; on return it is past the closing one.
    /// </summary>
    private static string ReadString(string text, ref int pos) {
      StringBuilder sb = new StringBuilder();
      ++pos;
      while (true) {
        if (pos >= text.Length) {
          throw new FormatException("JSON: unterminated string");
        }
        char c = text[pos++];
        if (c == '"') {
          return sb.ToString();
        }
        if (c == '\\' && pos < text.Length) {
          c = text[pos++];
          switch (c) {
            case 'b': c = '\b'; break;
            case 'f': c = '\f'; break;
            case 'n': c = '\n'; break;
            case 'r': c = '\r'; break;
            case 't': c = '\t'; break;
            case 'u':
              c = (char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber);
              pos += 4;
              break;
          }
        }
        sb.Append(c);
      }
    }

    internal static void Write(StringBuilder sb, JsonNode node, bool multiLine, int depth) {
      if (ReferenceEquals(node, null)) {
        sb.Append("null");
      } else {
        node.write(sb, multiLine, depth);
      }
    }

    internal static void WriteNewLine(StringBuilder sb, bool multiLine, int depth) {
      if (multiLine) {
        sb.Append('\n').Append(' ', depth * 2);
      }
    }

    internal static void WriteString(StringBuilder sb, string str) {
      sb.Append('"');
      foreach (char c in str) {
        switch (c) {
          case '"': sb.Append("\\\""); break;
          case '\\': sb.Append("\\\\"); break;
          case '\b': sb.Append("\\b"); break;
          case '\f': sb.Append("\\f"); break;
          case '\n': sb.Append("\\n"); break;
          case '\r': sb.Append("\\r"); break;
          case '\t': sb.Append("\\t"); break;
          default:
            if (c < ' ') {
              sb.Append("\\u").Append(((int)c).ToString("x4"));
            } else {
              sb.Append(c);
            }
            break;
        }
      }
      sb.Append('"');
    }
  }
}
