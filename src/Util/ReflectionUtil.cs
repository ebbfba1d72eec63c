/*
 * Finds types by scanning every type in every loaded assembly and caches what it finds. Subclass
 * lookups return a fresh copy of the cached list, so callers may change the result. Method lookups
 * are cached by type, name and parameter types, and failed lookups are cached as null too. The
 * remaining helpers build objects through possibly non-public constructors and call a MethodInfo
 * with a fixed number of arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Util {
	public static class ReflectionUtil {
		/****************
		 * Subclassing **
		 ****************/

		/**
		 * Returns a list of all types that subclass the given type
		 */
		private static readonly Dictionary<Type, List<Type>> SubclassCache = new Dictionary<Type, List<Type>>();
		public static List<Type> GetSubclasses(this Type type) {
			// The list is copied both on the way out and on the way in, so no caller ever holds
			// the cached instance.
			if (SubclassCache.ContainsKey(type)) {
				return new List<Type>(SubclassCache[type]);

			}
			List<Type> result;
			
			// IsSubclassOf is false for every implementer of an interface, so assignability is
			// used instead; this also returns interfaces that extend it.
			if(type.IsInterface) {
				result = new List<Type>(from assembly in AppDomain.CurrentDomain.GetAssemblies()
				                           from aType in assembly.GetTypes()
				                           where aType != type && type.IsAssignableFrom(aType)
				                           select aType);
			} else {
				// IsSubclassOf leaves out the type itself and counts every level of inheritance.
				result = new List<Type>(from assembly in AppDomain.CurrentDomain.GetAssemblies()
				                           from aType in assembly.GetTypes()
				                           where aType.IsSubclassOf(type)
				                           select aType);
			}
			SubclassCache[type] = new List<Type>(result);
			return result;
		}

		/**
		 * Returns a list of all types that directly subclass the given type
		 */
		private static readonly Dictionary<Type, List<Type>> DirectSubclassCache = new Dictionary<Type, List<Type>>();
		public static List<Type> GetDirectSubclasses(this Type type) {
			if (DirectSubclassCache.ContainsKey(type)) {
				return new List<Type>(DirectSubclassCache[type]);
				
			}
			List<Type> result;
			
			// A type counts as direct when it implements the interface but its base class does
			// not, so subclasses that only inherit an implementation are left out.
			if(type.IsInterface) {
				result = new List<Type>(from assembly in AppDomain.CurrentDomain.GetAssemblies()
				                           from aType in assembly.GetTypes()
				                           where aType != type && type.IsAssignableFrom(aType) && !type.IsAssignableFrom(aType.BaseType)
				                           select aType);
			} else {
				// Only types whose immediate base is exactly the given type are kept.
				result = new List<Type>(from assembly in AppDomain.CurrentDomain.GetAssemblies()
				                           from aType in assembly.GetTypes()
				                           where aType.BaseType == type
				                           select aType);
			}
			DirectSubclassCache[type] = new List<Type>(result);
			return result;
		}

		/**
		 * Converts a string to its corresponding class
		 */
		private static readonly Dictionary<string, Type> FullNameToClass = new Dictionary<string, Type>();
		public static Type GetTypeFromFullName(string name) {
			// Only names that were found are cached; an unknown name rescans all assemblies on
			// each call.
			if (FullNameToClass.ContainsKey(name)) {
				return FullNameToClass[name];
			}
			List<Type> result = new List<Type>(from assembly in AppDomain.CurrentDomain.GetAssemblies()
			                                   from aType in assembly.GetTypes()
			                                   where aType.FullName == name
			                                   select aType);
			// When several assemblies define the same full name, the first one found is kept.
			if (result.Count >= 1) {
				FullNameToClass[name] = result[0];
				return result[0];
			}
			return null;
		}

		/**************
		 * Variables **
		 **************/

		public static void SetVarByName<TargetType, ValueType>(object target, ValueType value, string varName) {
			// The field is looked up on TargetType, not on target's runtime type, and an unknown
			// name is ignored without error. For a static field, FieldInfo.SetValue ignores
			// target.
			Type t = typeof(TargetType);
			FieldInfo field = t.GetField(varName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			if (field != null) {
				field.SetValue(target, value);
			}
		}

		/*************
		 * Methods **
		 **************/
		private static readonly Dictionary<Type, Dictionary<string, Dictionary<string, MethodInfo>>> MethodCache = new Dictionary<Type, Dictionary<string, Dictionary<string, MethodInfo>>>();
		public static MethodInfo GetAnyMethod(this Type methodHolder, string methodName, params Type[] methodTypes) {
			// The cache has three levels: declaring type, then method name, then a key built from
			// the parameter type names.
			if (!MethodCache.ContainsKey(methodHolder)) {
				MethodCache[methodHolder] = new Dictionary<string, Dictionary<string, MethodInfo>>();
			}

			var methods = MethodCache[methodHolder];
			if (!methods.ContainsKey(methodName)) {
				methods[methodName] = new Dictionary<string, MethodInfo>();
			}

			var methodWithTypes = methods[methodName];
			string types = GetAnyMethodTypesKey(methodTypes);
			// A failed lookup stores null, so later calls return null without searching again.
			if (!methodWithTypes.ContainsKey(types)) {
				// With no types given, GetMethod matches by name alone and throws
				// AmbiguousMatchException if the name is overloaded.
				if (methodTypes.Length > 0) {
					// FlattenHierarchy adds the public and protected static members of base
					// classes.
					methodWithTypes[types] = methodHolder.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy, null, methodTypes, null);
				} else {
					methodWithTypes[types] = methodHolder.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				}
			}

			var result = methodWithTypes[types];
			return result;
		}
		/// <summary>
		/// Key for an empty type list, kept distinct from any key built from real type names.
		/// </summary>
		private static readonly string NO_METHODS_KEY = "~";
		private static string GetAnyMethodTypesKey(Type[] methodTypes) {
			if (methodTypes.Length == 0) {
				return NO_METHODS_KEY;
			}
			// Joins short type names with no separator, e.g. (int, string) gives "Int32String".
			string result = methodTypes[0].Name;
			for (int i = 1; i < methodTypes.Length; ++i) {
				result += methodTypes[i].Name;
			}
			return result;
		}

		/*************
		 * Invoke ***
		 ************/
		public static object Invoke(this MethodInfo info, object obj, params object[] parameters) {
			// The array is passed straight through as the argument list.
			return info.Invoke(obj, parameters);
		}
		public static object Invoke(this MethodInfo info, object obj) {
			// Null arguments suit a parameterless method.
			return info.Invoke(obj, null);
		}

		public static object Invoke(this MethodInfo info, object obj, object param1) {
			return info.Invoke(obj, new object[] { param1 });
		}

		public static object Invoke(this MethodInfo info, object obj, object param1, object param2) {
			return info.Invoke(obj, new object[] { param1, param2 });
		}

		public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3) {
			return info.Invoke(obj, new object[] { param1, param2, param3 });
		}

		public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3, object param4) {
			return info.Invoke(obj, new object[] { param1, param2, param3, param4 });
		}

		public static object Invoke(this MethodInfo info, object obj, object param1, object param2, object param3, object param4, object param5) {
			return info.Invoke(obj, new object[] { param1, param2, param3, param4, param5 });
		}

		/*************
		 * Generics ***
		 ************/
		public static object CreateDefault(this Type objType) {
			// Looks for a parameterless constructor, public or not. If the type has none,
			// GetConstructor returns null and the Invoke call below throws.
			var constr = objType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { }, null);
			object result = constr.Invoke(null);
			return result;
		}

		public static T CreateDefault<T>() {
			T result = (T)(typeof(T).CreateDefault());
			return result;
		}

		public static T CreateEmpty<T>() {
			var constructors = typeof(T).GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			// Takes the first constructor that GetConstructors reports, whatever its parameters
			// are.
			var constr = constructors[0];
			var paramList = new List<object>();
			foreach (var parameter in constr.GetParameters()) {
				// Each parameter gets its type's default: a zeroed value type or null for a
				// reference. For example, a constructor taking (int, string) is called with (0,
				// null).
				if (parameter.ParameterType.IsValueType) {
					paramList.Add(Activator.CreateInstance(parameter.ParameterType));
				} else {
					paramList.Add(null);
				}
			}
			object result;
			if (paramList.Count > 0) {
				result = constr.Invoke(paramList.ToArray());
			} else {
				result = constr.Invoke(null);
			}
			return (T)result;
		}
	}
}
