/*
 * Wraps a Vector2 as a loadable parameter. CreateInstance builds one through the base init,
 * doOnGUI draws one row of X and Y float fields whose edits write straight into param_, and
 * doToJson and FromJson store and restore the name under key "N" and the vector as text under key
 * "P".
 */
using System;
using UnityEngine;

using Util;
using Math;

// ファイルから読み込むパラメータ。
namespace Loading
{
public class LoadableVector2 : LoadableParam<Vector2>
{
	public LoadableVector2() : base()
	{
	}
	
	// 生成。
	//
	// @param loadParamName	ロード時のハッシュ値の元データとして使う文字列

	public static LoadableVector2 CreateInstance
	(
		string		loadParamName,
		Vector2		defaultVal,
		Action<object, Vector2> loadCallback
	)
	{
		LoadableVector2 loadableParam = new LoadableVector2();
		
		// FromJson skips init and sets name_ and param_ directly, so it passes no default value or
		// callback.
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
		EditorUtilWrapper.BeginTempIndent();
        // Each axis label is sized to its own text width while both float fields expand, so the
        // two fields share the remaining row width.
        EditorUtilWrapper.LabelField(xLabel, GUILayout.Width(GUI.skin.label.CalcSize(xLabel).x));
        param_.x = EditorUtilWrapper.FloatField(param_.x, GUILayout.ExpandWidth(true));
        EditorUtilWrapper.LabelField(yLabel, GUILayout.Width(GUI.skin.label.CalcSize(yLabel).x));
        param_.y = EditorUtilWrapper.FloatField(param_.y, GUILayout.ExpandWidth(true));
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
	}
	
	// セーブするJsonを取得する。
	protected override JsonNode doToJson()
	{
		JsonNode data = Json.Create();
		data["N"]		= name_;
		// Saved as Vector2.ToString("G9") text, so it must stay in a format Vector2Util.Parse reads
		// back in FromJson.
		data["P"]		= param_.ToString("G9");
		return data;
	}

	public static Loadable FromJson(JsonNode data, bool loadForEditor)
	{
		LoadableVector2 param = new LoadableVector2();
		param.name_ = (string)data["N"];
		param.param_ = Vector2Util.Parse((string)data["P"]);
		return param;
	}
}
}
