/*
 * Edits and serializes a double parameter. JSON holds its ToString text under "P" and the name
 * under "N", and FromJson parses the text back with double.Parse.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableDouble : LoadableParam<double> 
	{
		public LoadableDouble() {}
		public static LoadableDouble CreateInstance( string loadParamName, double defaultVal, System.Action<object, double> loadCallback) 
		{
			LoadableDouble instance = new LoadableDouble();
			instance.init( loadParamName, defaultVal, loadCallback);
			return instance;
		}

		protected override void doOnGUI()
		{
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			
			float edited = EditorUtilWrapper.FloatField( name_, (float)param_);
			// The editor field works in float. Writing back only on change keeps an untouched
			// value such as 0.1 from being replaced by its float rounding.
			if (edited != (float)param_) param_ = edited;
			
			EditorUtilWrapper.EndTempIndent();
			EditorUtilWrapper.EndHorizontal();
		}

		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			node["N"] = name_;
			node["P"] = param_.ToString();
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			return new LoadableDouble()
			{
				param_ = double.Parse( (string)data["P"]),
				name_ = (string)data["N"]
			};
		}
	}
}
