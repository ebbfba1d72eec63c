// Text helpers for the XML snippets stored inside map data.
using System.Collections.Generic;

namespace Util {
  public static class StringUtil {
    /// <summary>
    /// Splits a comma-separated list into its trimmed items, skipping empty ones: "1, 2,3" gives
    /// "1", "2", "3".
    /// </summary>
    public static List<string> SplitIntoList(string text) {
      List<string> items = new List<string>();
      foreach (string item in text.Split(',')) {
        string trimmed = item.Trim();
        if (trimmed.Length > 0) {
          items.Add(trimmed);
        }
      }
      return items;
    }

    /// <summary>
    /// Undoes XML escaping (&amp;lt; &amp;gt; &amp;quot; &amp;apos; &amp;amp;), which lets XML be
    /// stored inside XML or map text.
    /// </summary>
    public static string FromXmlEmbeddable(string text) {
      return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
                 .Replace("&apos;", "'").Replace("&amp;", "&");
    }
  }
}
