/*
 * Holds one value of a CustomEnum type as its name plus the type's full name, so it can be saved
 * to JSON and rebuilt without knowing the type at compile time. CreateInstance records the
 * default's name, the typed callback and the name list. FromJson restores only the parameter name,
 * value name and type name; the type and the name list are then rebuilt lazily from typeAsString_.
 * load and iterativeLoad close loadHelper over the runtime type by reflection, so the stored
 * Action<object, T> can be called with the value parsed by getValue.
 */
using System;
using System.Reflection;
using System.Xml.Schema;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Loading
{
	public class LoadableCustomEnum : Loadable
	{
		bool sortEnums_;
		string valueName_;
		string typeAsString_;
		System.Type valueType_;
		object loadCallback_;
		List<string> enumNames_;
		
		public LoadableCustomEnum() : base( string.Empty) {}

		public static LoadableCustomEnum CreateInstance<T>(string loadParamName,
			T defaultVal, System.Action<object, T> loadCallback,
			bool sortEnums = false) where T : CustomEnum<T>
		{
			var customEnumType = typeof( CustomEnum<>).MakeGenericType( typeof(T));
			var instance = new LoadableCustomEnum();
			instance.name_ = loadParamName;
			instance.sortEnums_ = sortEnums;
			instance.valueType_ = typeof( T);
			// GetName is static on the closed CustomEnum<T>, hence the null target. A null default
			// is kept as the empty name, which getValue turns back into null.
			instance.valueName_ = defaultVal == null ? string.Empty :  ReflectionUtil.Invoke( customEnumType.GetMethod( "GetName"), null, defaultVal) as string;
			instance.typeAsString_ = instance.valueType_.FullName;
			instance.loadCallback_ = loadCallback;
			instance.initEnumNamesTyped<T>();
			return instance;
		}
		
		public override void load( object target, Loadable valueLoadable)
		{
			var convertedValue = (LoadableCustomEnum)valueLoadable;
			// loadHelper is generic only in the value type, so it is closed on valueType_ here.
			// The callback comes from this instance and the value from valueLoadable.
			var anyMethod = ReflectionUtil.GetAnyMethod( GetType(), "loadHelper", typeof(object), GetType());
			
			var genericLoad = anyMethod.MakeGenericMethod( valueType_);
			
			ReflectionUtil.Invoke( genericLoad, this, target, convertedValue);
		}
		
		public void loadHelper<T>( object target, LoadableCustomEnum valueLoadable)
		{
			var value = (T)valueLoadable.getValue();
			
			var specificCallback = loadCallback_ as Action<object, T>;
			specificCallback( target, value);
		}
		
		public override IEnumerable<VoidType> iterativeLoad( object target, Loadable valueLoadable)
		{
			var loadable = (LoadableCustomEnum)valueLoadable;
			var type = GetType();
			var anyMethod = ReflectionUtil.GetAnyMethod( type, "loadHelper", typeof(object), type);
			// Each yield hands control back to the caller between the reflection steps. The
			// callback runs only when the caller enumerates to the end.
			yield return null;

			var genericLoad = anyMethod.MakeGenericMethod( valueType_);
			yield return null;

			ReflectionUtil.Invoke( genericLoad, this, target, loadable);

		}

		public override bool isDefault( Loadable defaultLoadable)
		{
			var convertedLoadable = (LoadableCustomEnum)defaultLoadable;
			return valueName_ == convertedLoadable.valueName_;
		}

		protected override bool doIsSameType( Loadable other)
		{
			var enumLoadable = other as LoadableCustomEnum;
			return enumLoadable.typeAsString_ == typeAsString_;
		}

		protected override void doOnGUI()
		{
			initEnumNames();
			var currentIdx = enumNames_.IndexOf( valueName_);
			// Index 0 is the "---Select ...---" entry, so an unknown or empty name shows as that
			// entry, and picking it stores the empty name.
			if( currentIdx < 0) currentIdx = 0;
			EditorUtilWrapper.BeginHorizontal();
			EditorUtilWrapper.IndentedPrefixLabel( name_);
			EditorUtilWrapper.BeginTempIndent();
			currentIdx = EditorUtilWrapper.Popup( currentIdx, enumNames_.ToArray());
			EditorUtilWrapper.EndTempIndent();
			EditorUtilWrapper.EndHorizontal();

			valueName_ = currentIdx > 0 ? enumNames_[currentIdx]:string.Empty;
		}

		public override object getValue()
		{
			// FromJson leaves valueType_ null, so the type is first looked up from its saved full
			// name.
			if( valueType_ == null) valueType_ = ReflectionUtil.GetTypeFromFullName( typeAsString_);
			if( valueName_ == string.Empty) return null;
			var parseMethod = ReflectionUtil.GetAnyMethod( valueType_, "Parse", typeof(string));
			return ReflectionUtil.Invoke( parseMethod, null, valueName_);
		}
		
		void initEnumNamesTyped<T>() where T : CustomEnum<T>
		{
			// A list holding at most the placeholder is rebuilt on each call, so the names are
			// fetched again until some exist.
			if( enumNames_ == null || enumNames_.Count <= 1)
			{
				enumNames_ = new List<string>();
				if( valueType_ == null) valueType_ = ReflectionUtil.GetTypeFromFullName( typeAsString_);
				enumNames_.Add( "---Select " + valueType_.Name + "---");
				var names = CustomEnum<T>.GetNames();
				if( sortEnums_) { names.Sort( ( string lhs, string rhs)=>{return lhs.CompareTo(rhs);}); }
				enumNames_.AddRange( names);
			}
		}
		
		void initEnumNames()
		{
			if( enumNames_ == null || enumNames_.Count <= 1)
			{
				enumNames_ = new List<string>();
				if( valueType_ == null) valueType_ = ReflectionUtil.GetTypeFromFullName( typeAsString_);
				var enumType = typeof( CustomEnum<>).MakeGenericType( valueType_);
				enumNames_.Add( "---Select " + valueType_.Name + "---");
				var namesMethod = enumType.GetMethod( "GetNames");
				var names = ReflectionUtil.Invoke( namesMethod, null) as List<string>;
				if( sortEnums_) { names.Sort( ( string lhs, string rhs)=>{return lhs.CompareTo(rhs);}); }
				enumNames_.AddRange( names);
			}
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
			return new LoadableCustomEnum()
			{
				valueName_ = (string)data["P"],
				name_ = (string)data["N"],
				typeAsString_ = (string)data["T"]
			};
		}
	}
}
