/*
 * Wraps a bool parameter as an editor toggle and stores it in JSON as the text from bool.ToString,
 * which FromJson reads back.
 */
using System;
using UnityEngine;
using Util;

namespace Loading
{

public class LoadableBool : LoadableParam<bool>
{
    public LoadableBool() : base()
    {}

    public static LoadableBool CreateInstance(string loadParamName, bool defaultVal, Action<object, bool> loadCallback)
    {
        LoadableBool res = new LoadableBool();
        res.init(loadParamName, defaultVal, loadCallback);
        return res;
    }

    protected override void doOnGUI()
    {
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(name_);
        EditorUtilWrapper.BeginTempIndent();
        param_ = EditorUtilWrapper.Toggle(param_);

        EditorUtilWrapper.EndTempIndent();
        EditorUtilWrapper.EndHorizontal();
    }

    protected override JsonNode doToJson()
    {
        JsonNode res = Json.Create();
        res[LoadableUtil.NAME_KEY] = name_;
        res[LoadableUtil.PARAM_KEY] = param_.ToString();
        return res;
    }

    public static new Loadable FromJson(JsonNode data, bool loadForEditor)
    {
        LoadableBool res = new LoadableBool();
        // Boolean.Parse accepts True or False in any letter case and throws on null or on any
        // other text.
        res.param_ = Boolean.Parse((string)data[LoadableUtil.PARAM_KEY]);
        res.name_ = (string)data[LoadableUtil.NAME_KEY];

        return res;
    }
}
}
