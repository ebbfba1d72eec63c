/*
 * Edits and serializes a Color parameter. The editor row shows a color picker next to an alpha
 * slider. JSON stores the name under "N" and the color as ARGB text under "P", and FromJson reads
 * both back.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableColor : LoadableParam<Color> 
	{
		public LoadableColor() {}
		public static LoadableColor CreateInstance( string loadParamName, Color defaultVal, System.Action<object, Color> loadCallback) 
		{
			LoadableColor instance = new LoadableColor();
			instance.init( loadParamName, defaultVal, loadCallback);
			return instance;
		}

		protected override void doOnGUI()
		{
			EditorUtilWrapper.BeginHorizontal();

			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();

			var alphaText = new GUIContent( "A");
			param_ = EditorUtilWrapper.ColorField( param_, GUILayout.ExpandWidth(true));
			EditorUtilWrapper.LabelField( alphaText, GUILayout.Width( GUI.skin.label.CalcSize( alphaText).x));
			// The slider works in percent: an alpha of 0.5 shows as 50, and a slider value of 25
			// stores back 0.25. This overrides whatever alpha the color field returned just above.
			param_.a =
				EditorUtilWrapper.Slider(
					param_.a * 100.0f, 0, 100, GUILayout.MaxWidth(150)) / 100.0f;
			EditorUtilWrapper.EndTempIndent();
			EditorUtilWrapper.EndHorizontal();
		}

		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			node["N"] = name_;
			node["P"] = ColorUtil.ToARGB(param_).ToString();
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			return new LoadableColor()
			{
				param_ = ColorUtil.Parse( (string)data["P"]),
				name_ = (string)data["N"]
			};
		}
	}
}
