/*
 * Provides markers that open and close a collapsible group in the editor. LoadableFoldoutBegin
 * draws a foldout toggle with the group name and saves its open state. LoadableFoldoutEnd draws
 * nothing and saves an empty JSON node. Neither marker loads anything into a target.
 */
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableFoldoutBegin : Loadable
	{
		internal bool foldout_;
			
		LoadableFoldoutBegin() : base(string.Empty) {}
		public static LoadableFoldoutBegin CreateInstance( string groupName, bool defaultFoldout)
		{
			LoadableFoldoutBegin instance = new LoadableFoldoutBegin();
			instance.init( groupName, defaultFoldout);
			return instance;
		}

		void init( string loadParamName, bool foldout)
		{
			name_ = loadParamName;
			foldout_ = foldout;
		}

		public override bool isDefault( Loadable defaultLoadable)
		{
			var convertedLoadable = (LoadableFoldoutBegin)defaultLoadable;
			return foldout_ == convertedLoadable.foldout_;
		}
		
		public override void load( object target, Loadable valueLoadable)
		{
			// no loading
			return;
		}

		public override object getValue()
		{
			return foldout_;
		}

		protected override void doOnGUI()
		{
			// The toggled state is stored back, so the next draw and doToJson see it.
			foldout_ = EditorUtilWrapper.Foldout( foldout_, name_);
		}

		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			node["N"] = name_;
			node["P"] = foldout_.ToString();
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			var newInstance = new LoadableFoldoutBegin()
			{
				name_ = (string)data["N"]
			};

			// The open state is read only when loading for the editor; otherwise foldout_ stays
			// false.
			if( loadForEditor)
			{
				newInstance.foldout_ = bool.Parse( (string)data["P"]);
			}

			return newInstance;
		}
	}

	
	public class LoadableFoldoutEnd : Loadable
	{
		LoadableFoldoutEnd() : base(string.Empty) {}
		
		public static LoadableFoldoutEnd CreateInstance()
		{
			return new LoadableFoldoutEnd();
		}

		public override bool isDefault( Loadable defaultLoadable)
		{
			// An end marker carries no value, so it always matches its default.
			return true;
		}
		
		public override void load( object target, Loadable valueLoadable)
		{
			// no loading
			return;
		}
		
		public override object getValue()
		{
			return null;
		}
		
		protected override void doOnGUI()
		{
			// no GUI
		}
		
		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			// The data node is ignored, matching the empty node that doToJson writes.
			var newInstance = new LoadableFoldoutEnd();
			return newInstance;
		}
	}
}
