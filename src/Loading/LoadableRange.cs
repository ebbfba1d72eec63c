/*
 * Edits and serializes a Math.Range parameter, using LoadableParam<Range> for the stored value,
 * defaults and load callback through init. The Inspector shows the name with Start and End float
 * fields on one row. JSON holds the name under N and the range as a string under P, read back with
 * Range.Parse, so Range.ToString and Range.Parse must round-trip.
 */
using System;
using Math;
using UnityEngine;
using Util;
using Range = Math.Range;

namespace Loading
{
  public class LoadableRange : LoadableParam<Range>
  {
    public LoadableRange() : base() { }

    public static LoadableRange CreateInstance(string loadParamName, Range defaultVal, Action<object, Range> loadCallback)
    {
      LoadableRange loadable = new LoadableRange();
      loadable.init(loadParamName, defaultVal, loadCallback);
      return loadable;
    }

    protected override void doOnGUI()
    {
      EditorUtilWrapper.BeginHorizontal();
      EditorUtilWrapper.IndentedPrefixLabel(name_);

      Util.EditorUtilWrapper.BeginTempIndent();
      GUIContent startLabel = new GUIContent("Start");
      GUIContent endLabel = new GUIContent("End");
      // The label width is measured from its own text so the label takes only the space it needs
      // and the float fields expand into the rest.
      EditorUtilWrapper.LabelField(startLabel,  GUILayout.Width(GUI.skin.label.CalcSize(startLabel).x));
      param_.start_ = EditorUtilWrapper.FloatField(param_.start_, GUILayout.ExpandWidth(true));
      EditorUtilWrapper.LabelField(endLabel, GUILayout.Width(GUI.skin.label.CalcSize(endLabel).x));
      param_.end_ = EditorUtilWrapper.FloatField(param_.end_, GUILayout.ExpandWidth(true));

      EditorUtilWrapper.EndTempIndent();
      EditorUtilWrapper.EndHorizontal();
    }

    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;

      data["P"] = param_.ToString();
      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      // loadForEditor is not used because this loadable has no editor-only state.
      return new LoadableRange
      {
        name_ = (string)data["N"],
        param_ = Range.Parse((string)data["P"])
      };
    }
  }
}
