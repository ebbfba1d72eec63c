/*
 * Edits and serializes an int parameter. The editor row is an int field, and JSON stores the name
 * under "N" and the number's ToString text under "P", which FromJson parses back with int.Parse.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableInt : LoadableParam<int> 
	{
		public LoadableInt() {}
		public static LoadableInt CreateInstance( string loadParamName, int defaultVal, System.Action<object, int> loadCallback) 
		{
			LoadableInt instance = new LoadableInt();
			instance.init( loadParamName, defaultVal, loadCallback);
			return instance;
		}

		protected override void doOnGUI()
		{
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			
			param_ = EditorUtilWrapper.IntField( param_);
			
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
			return new LoadableInt()
			{
				param_ = int.Parse( (string)data["P"]),
				name_ = (string)data["N"]
			};
		}
	}
}
