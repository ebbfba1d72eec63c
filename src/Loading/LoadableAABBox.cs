/*
 * Edits and serializes an axis-aligned box parameter as one labelled editor row of four float
 * fields. CreateInstance builds a declaration that carries a default and a load callback. FromJson
 * rebuilds a value-only instance from the stored name and the box text. The base class then
 * compares these values and applies them through the callback.
 */
using System;
using UnityEngine;
using Math;
using Util;

namespace Loading
{

public class LoadableAABBox : LoadableParam<AABBox>
{
    public LoadableAABBox() : base()
    {}

    public static LoadableAABBox CreateInstance(string loadParamName, AABBox defaultVal, Action<object, AABBox> loadCallback)
    {
        LoadableAABBox res = new LoadableAABBox();
        res.init(loadParamName, defaultVal, loadCallback);
        return res;
    }

    /// <summary>
    /// Each side label gets a fixed width equal to its own text size, and each float field expands,
    /// so the four fields share the rest of the row. Every field writes straight into the l_, r_,
    /// t_ or b_ member of param_.
    /// </summary>
    protected override void doOnGUI()
    {
        EditorUtilWrapper.BeginHorizontal();
        EditorUtilWrapper.IndentedPrefixLabel(name_);
        EditorUtilWrapper.BeginTempIndent();

        GUIContent leftLbl = new GUIContent("Left");
        GUIContent rightLbl = new GUIContent("Right");
        GUIContent topLbl = new GUIContent("Top");
        GUIContent bottomLbl = new GUIContent("Bottom");
        EditorUtilWrapper.LabelField(leftLbl, GUILayout.Width(GUI.skin.label.CalcSize(leftLbl).x));
        param_.l_ = EditorUtilWrapper.FloatField(param_.l_, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(rightLbl, GUILayout.Width(GUI.skin.label.CalcSize(rightLbl).x));
        param_.r_ = EditorUtilWrapper.FloatField(param_.r_, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(topLbl, GUILayout.Width(GUI.skin.label.CalcSize(topLbl).x));
        param_.t_ = EditorUtilWrapper.FloatField(param_.t_, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(bottomLbl, GUILayout.Width(GUI.skin.label.CalcSize(bottomLbl).x));
        param_.b_ = EditorUtilWrapper.FloatField(param_.b_, GUILayout.ExpandWidth(true));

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

    /// <summary>
    /// The box is read back with AABBox.Parse from the text that doToJson wrote with ToString, so
    /// the two must agree on one format. No callback is set, so the result only carries a value.
    /// </summary>
    public static new Loadable FromJson(JsonNode data, bool loadForEditor)
    {
        LoadableAABBox res = new LoadableAABBox();
        res.param_ = AABBox.Parse((string)data[LoadableUtil.PARAM_KEY]);
        res.name_ = (string)data[LoadableUtil.NAME_KEY];
        return res;
    }
}
}
