/*
 * Edits and serializes a float parameter. The editor row is a single float field, and JSON holds
 * the name under "N" and the value's ToString text under "P", which FromJson reads back with
 * float.Parse.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableFloat : LoadableParam<float> 
	{
		public LoadableFloat() {}
		public static LoadableFloat CreateInstance( string loadParamName, float defaultVal, System.Action<object, float> loadCallback) 
		{
			LoadableFloat instance = new LoadableFloat();
			instance.init( loadParamName, defaultVal, loadCallback);
			return instance;
		}

		protected override void doOnGUI()
		{
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			
			param_ = EditorUtilWrapper.FloatField( param_);
			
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
		
		/// <summary>
		/// Only the name and value are restored; the new instance gets no load callback.
		/// </summary>
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			return new LoadableFloat()
			{
				param_ = float.Parse( (string)data["P"]),
				name_ = (string)data["N"]
			};
		}
	}
}
