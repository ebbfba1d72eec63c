/*
 * Edits a string parameter in a single text field next to its name, with storage, defaults and
 * callback from LoadableParam<string> set through init. JSON stores the name under N and the text
 * under P.
 */
using System;
using UnityEngine;
using Util;

namespace Loading
{
  public class LoadableString : LoadableParam<string>
  {
    public LoadableString() : base() { }

    public static LoadableString CreateInstance(string loadParamName, string defaultVal, Action<object, string> loadCallback)
    {
      LoadableString loadable = new LoadableString();
      loadable.init(loadParamName, defaultVal, loadCallback);
      return loadable;
    }

    protected override void doOnGUI()
    {
      EditorUtilWrapper.BeginHorizontal();
      EditorUtilWrapper.IndentedPrefixLabel(name_);
      Util.EditorUtilWrapper.BeginTempIndent();

      param_ = EditorUtilWrapper.TextField(param_);

      Util.EditorUtilWrapper.EndTempIndent();
      EditorUtilWrapper.EndHorizontal();
    }

    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;

      data["P"] = param_;
      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      LoadableString loadable = new LoadableString();
      loadable.name_ = (string)data["N"];
      loadable.param_ = (string)data["P"];

      // A missing P is turned into an empty string, so a loaded value is never null.
      if (loadable.param_ == null)
      {
        loadable.param_ = string.Empty;
      }
      return loadable;
    }
  }
}
