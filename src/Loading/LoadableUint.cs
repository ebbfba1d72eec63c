/*
 * Holds an unsigned integer parameter in an int field so it can be edited with the Inspector's
 * IntField, and casts it to uint for the load callback. JSON stores the number as a decimal
 * string.
 */
using System;
using UnityEngine;
using Util;

namespace Loading
{
  public class LoadableUint : Loadable
  {
    protected int param_;
    protected Action<object, uint> loadCallback_;

    public LoadableUint() : base(string.Empty) { }

    public static LoadableUint CreateInstance(string loadParamName, uint defaultVal, Action<object, uint> loadCallback)
    {
      LoadableUint loadable = new LoadableUint();
      loadable.init(loadParamName, defaultVal, loadCallback);
      return loadable;
    }

    public void init(string loadParamName, uint defaultVal, Action<object, uint> loadCallback)
    {
      name_ = loadParamName;
      param_ = (int)defaultVal;
      loadCallback_ = loadCallback;
    }

    public override bool isDefault(Loadable defaultLoadable)
    {
      LoadableUint loadable = (LoadableUint)defaultLoadable;
      // Default means the stored ints are equal.
      bool isEqual = param_ == loadable.param_;
      return isEqual;
    }

    public override void load(object target, Loadable valueLoadable)
    {
      LoadableUint loadable = (LoadableUint)valueLoadable;
      loadCallback_(target, (uint)loadable.param_);
    }

    protected override void doOnGUI()
    {
      EditorUtilWrapper.BeginHorizontal();
      EditorUtilWrapper.IndentedPrefixLabel(name_);

      Util.EditorUtilWrapper.BeginTempIndent();

      // Negative stored values are shown as 0, and whatever the field returns replaces param_.
      param_ = EditorUtilWrapper.IntField(param_ < 0 ? 0 : param_);

      Util.EditorUtilWrapper.EndTempIndent();
      EditorUtilWrapper.EndHorizontal();
    }

    public override object getValue()
    {
      return param_;
    }

    protected override Util.JsonNode doToJson()
    {
      JsonNode data = Json.Create();
      data["N"] = name_;
      // int.Parse in FromJson reads this back and throws if P is not a valid integer.
      data["P"] = param_.ToString();

      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor)
    {
      return new LoadableUint
      {
        name_ = (string)data["N"],
        param_ = int.Parse((string)data["P"])
      };
    }
  }
}
