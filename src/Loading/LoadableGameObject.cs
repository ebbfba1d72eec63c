/*
 * Keeps a GameObject asset reference as its asset path, so it can be saved as text and loaded
 * again through the editor asset functions. The path is turned into an object when the editor row
 * is drawn, when getValue is called, and when load passes the object to the stored callback.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableGameObject : Loadable
	{
		protected string param_;
		protected System.Action<object, UnityEngine.GameObject> loadCallback_;

		UnityEngine.GameObject guiGameObject_;
		
		protected LoadableGameObject() : base(string.Empty) {}

		public static LoadableGameObject CreateInstance( string loadParamName, UnityEngine.GameObject defaultVal, Action<object, UnityEngine.GameObject> loadCallback)
		{
			return 
				new LoadableGameObject()
				{
					name_ = loadParamName,
					param_ = defaultVal == null ?
											  string.Empty
											: EditorUtilWrapper.GetAssetPath( defaultVal),
					loadCallback_ = loadCallback
				};
		}

		public override bool isDefault( Loadable defaultLoadable)
		{
			var convertedLoadable = (LoadableGameObject)defaultLoadable;
			return param_ == convertedLoadable.param_;
		}

		public override void load( object target, Loadable valueLoadable)
		{
			var convertedLoadable = (LoadableGameObject)valueLoadable;
			loadCallback_( target, EditorUtilWrapper.LoadAssetAtPath<GameObject>( convertedLoadable.param_));
		}
		
		public override object getValue()
		{
			// A null or empty path stands for no object and skips the asset lookup.
			if( param_ == null || param_ == string.Empty) return null;
			return EditorUtilWrapper.LoadAssetAtPath<GameObject>( param_);
		}

		protected override void doOnGUI()
		{
			// The object is loaded from the path once and cached. If nothing is found at that
			// path, the path is cleared so later draws do not retry the lookup.
			if( guiGameObject_ == null &&
				param_ != null &&
				param_ != string.Empty)
			{
				guiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<GameObject>( param_);
				if( guiGameObject_ == null)
				{
					param_ = string.Empty;
				}
			}
			
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			
			guiGameObject_ = EditorUtilWrapper.ObjectField( guiGameObject_, typeof( GameObject), false) as GameObject;
			
			EditorUtilWrapper.EndTempIndent();
			
			// The path is recomputed only when GUI reports a change, which keeps it in step with
			// the chosen object. Clearing the field saves an empty path.
			if( GUI.changed)
			{
				param_ = guiGameObject_ == null ? string.Empty : EditorUtilWrapper.GetAssetPath( guiGameObject_);
			}

			EditorUtilWrapper.EndHorizontal();

		}

		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			node["N"] = name_;
			node["P"] = param_ == null ? string.Empty : param_;
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			return new LoadableGameObject()
			{
				param_ = (string)data["P"],
				name_ = (string)data["N"],
			};
		}
	}
}
