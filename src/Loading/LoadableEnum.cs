/*
 * Holds a standard enum value as its member name plus the type's full name, so it can go to JSON
 * and back without a compile-time type. For example, a default of member Fast of an enum Speed
 * stores "Fast" and Speed's full name. load closes loadHelper over the runtime type by reflection,
 * so the Action<object, T> saved by CreateInstance receives the parsed value. getValue and the
 * editor row recover the type from its name when FromJson left it unset.
 */
using System;
using System.Xml.Schema;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableEnum : Loadable
	{
		string valueName_;
		string typeAsString_;
		System.Type valueType_;
		object loadCallback_;
		
		public LoadableEnum() : base( string.Empty) {}

		public static LoadableEnum CreateInstance<T>(string loadParamName,
			T defaultVal, System.Action<object, T> loadCallback)
		{
			var instance = new LoadableEnum();
			instance.name_ = loadParamName;
			instance.valueType_ = typeof( T);
			instance.valueName_ = defaultVal == null ? string.Empty :  defaultVal.ToString();
			instance.typeAsString_ = instance.valueType_.FullName;
			instance.loadCallback_ = loadCallback;
			return instance;
		}
		
		public override void load( object target, Loadable valueLoadable)
		{
			var convertedValue = (LoadableEnum)valueLoadable;
			var anyMethod = ReflectionUtil.GetAnyMethod( GetType(), "loadHelper", typeof(object), GetType());
			
			// Reflection is needed because T exists only as valueType_ here. The callback comes
			// from this instance and the value from valueLoadable.
			var genericLoad = anyMethod.MakeGenericMethod( valueType_);
			
			ReflectionUtil.Invoke( genericLoad, this, target, convertedValue);
		}
		
		public void loadHelper<T>( object target, LoadableEnum valueLoadable)
		{
			var value = (T)valueLoadable.getValue();
			
			var specificCallback = loadCallback_ as Action<object, T>;
			specificCallback( target, value);
		}

		public override bool isDefault( Loadable defaultLoadable)
		{
			var convertedLoadable = (LoadableEnum)defaultLoadable;
			// The comparison is by member name only; the types are not compared here.
			return valueName_ == convertedLoadable.valueName_;
		}

		protected override bool doIsSameType( Loadable other)
		{
			var enumLoadable = other as LoadableEnum;
			return enumLoadable.typeAsString_ == typeAsString_;
		}

		protected override void doOnGUI()
		{
			if( valueType_ == null) valueType_ = ReflectionUtil.GetTypeFromFullName( typeAsString_);
			
			var currentEnumValue = Enum.Parse( valueType_, valueName_) as Enum;
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			currentEnumValue = EditorUtilWrapper.EnumPopup( currentEnumValue);
			EditorUtilWrapper.EndTempIndent();
			EditorUtilWrapper.EndHorizontal();

			// The popup's choice is saved back as its member name, the form that getValue and
			// doToJson use.
			valueName_ = currentEnumValue.ToString();
		}

		public override object getValue()
		{
			if( valueName_ == string.Empty) return null;
			if( valueType_ == null) valueType_ = ReflectionUtil.GetTypeFromFullName( typeAsString_);
			return Enum.Parse( valueType_, valueName_);
		}
		
		protected override JsonNode doToJson()
		{
			JsonNode node = Json.Create();			
			node["N"] = name_;
			node["P"] = valueName_;
			node["T"] = typeAsString_;
			return node;
		}
		
		public static Loadable FromJson( JsonNode data, bool loadForEditor)
		{
			return new LoadableEnum()
			{
				valueName_ = (string)data["P"],
				name_ = (string)data["N"],
				typeAsString_ = (string)data["T"]
			};
		}
	}
}
