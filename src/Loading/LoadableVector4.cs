/*
 * Wraps a Vector4 as a loadable parameter in the same way as the 2D and 3D versions.
 * CreateInstance builds one through the base init, doOnGUI draws one row of X, Y, Z and W float
 * fields whose edits write straight into param_, and doToJson and FromJson round-trip the name
 * under "N" and the vector text under "P".
 */
using System;
using UnityEngine;

using Util;
using Math;

// ファイルから読み込むパラメータ。
namespace Loading
{
public class LoadableVector4 : LoadableParam<Vector4>
{
	public LoadableVector4() : base()
	{
	}
	
	// 生成。
	//
	// @param loadParamName	ロード時のハッシュ値の元データとして使う文字列

	public static LoadableVector4 CreateInstance
	(
		string			loadParamName,
		Vector4			defaultVal,
		Action<object, Vector4> loadCallback
	)
	{
		LoadableVector4 loadableParam = new LoadableVector4();
		
		// FromJson does not call init; it fills name_ and param_ directly, with no default value
		// or callback.
		loadableParam.init(loadParamName, defaultVal, loadCallback);
		
		return loadableParam;
	}
	
	// エディタから使う用 GUI を描画する。
	protected override void doOnGUI()
	{
		EditorUtilWrapper.BeginHorizontal();
		EditorUtilWrapper.IndentedPrefixLabel(name_);
		var xLabel = new GUIContent("X");
		var yLabel = new GUIContent("Y");
		var zLabel = new GUIContent("Z");
		var wLabel = new GUIContent("W");
		EditorUtilWrapper.BeginTempIndent();
        // Labels take only their own text width and the four float fields expand, so the fields
        // share the rest of the row.
        EditorUtilWrapper.LabelField(xLabel, GUILayout.Width(GUI.skin.label.CalcSize(xLabel).x));
        param_.x = EditorUtilWrapper.FloatField(param_.x, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(yLabel, GUILayout.Width(GUI.skin.label.CalcSize(yLabel).x));
        param_.y = EditorUtilWrapper.FloatField(param_.y, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(zLabel, GUILayout.Width(GUI.skin.label.CalcSize(zLabel).x));
        param_.z = EditorUtilWrapper.FloatField(param_.z, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(wLabel, GUILayout.Width(GUI.skin.label.CalcSize(wLabel).x));
        param_.w = EditorUtilWrapper.FloatField(param_.w, GUILayout.ExpandWidth(true));
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
	}
	
	// セーブするJsonを取得する。
	protected override JsonNode doToJson()
	{
		JsonNode data = Json.Create();
		data["N"]		= name_;
		// Saved as Vector4.ToString("G9") text; FromJson reads it back with Vector4Util.Parse, so the
		// two formats must match.
		data["P"]		= param_.ToString("G9");
		
		return data;
	}

	public static Loadable FromJson(JsonNode data, bool loadForEditor)
	{
		LoadableVector4 param = new LoadableVector4();
		param.name_ = (string)data["N"];
		// Rebuilds an instance from the two keys doToJson writes, without going through init.
		param.param_ = Vector4Util.Parse((string)data["P"]);
		return param;
	}
}
}
