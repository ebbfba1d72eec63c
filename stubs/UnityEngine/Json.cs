// Stand-in for the Unity engine: JsonUtility, with Unity's serializer rules (public or
// [SerializeField] instance fields; numbers, bools, strings, enums, arrays, List<T> and
// [Serializable] classes or structs; a null string or object is written as an empty one).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			if (obj == null) return string.Empty;
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, obj.GetType());
			return sb.ToString();
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			int pos = 0;
			object tree = Parse(json, ref pos);
			// A top-level array, List or primitive type is read from the matching JSON value here,
			// whereas Unity's FromJson accepts only object types.
			return (T)ReadValue(tree, typeof(T));
		}

		private static List<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (IsSerializable(f.FieldType)) fields.Add(f);
				}
			}
			return fields;
		}

		private static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
			// An array or List whose elements are themselves arrays or Lists passes this check and
			// gets written. Unity's serializer skips such nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			// Fields holding a UnityEngine.Object are left out here, whereas Unity's JsonUtility
			// writes them as an instance ID reference.
			return !typeof(Object).IsAssignableFrom(t) && (t.IsSerializable || t.Namespace == "UnityEngine") && !t.IsAbstract && !t.IsGenericTypeDefinition;
		}

		private static void WriteObject(StringBuilder sb, object obj, Type type)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, f.Name);
				sb.Append(':');
				WriteValue(sb, obj == null ? null : f.GetValue(obj), f.FieldType);
			}
			sb.Append('}');
		}

		private static void WriteValue(StringBuilder sb, object v, Type t)
		{
			if (t == typeof(string)) WriteString(sb, (string)v ?? string.Empty);
			else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
			else if (t.IsEnum) sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			else if (t == typeof(float) || t == typeof(double))
			{
				string s = t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
				sb.Append(s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s);
			}
			else if (t.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
			else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				if (v != null)
				{
					foreach (object e in (IEnumerable)v)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteValue(sb, e, elem);
					}
				}
				sb.Append(']');
			}
			else WriteObject(sb, v, t);
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		private static object ReadValue(object node, Type t)
		{
			if (t == typeof(string)) return node as string ?? string.Empty;
			if (t == typeof(bool)) return node is bool && (bool)node;
			if (t.IsEnum) return Enum.ToObject(t, node is double ? (long)(double)node : 0L);
			if (t.IsPrimitive) return Convert.ChangeType(node is double ? node : 0d, t, CultureInfo.InvariantCulture);
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = node as List<object> ?? new List<object>();
				IList list = t.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; ++i)
				{
					object e = ReadValue(items[i], elem);
					if (t.IsArray) list[i] = e;
					else list.Add(e);
				}
				return list;
			}
			object obj = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
			Dictionary<string, object> members = node as Dictionary<string, object>;
			foreach (FieldInfo f in SerializedFields(t))
			{
				object v;
				if (members != null && members.TryGetValue(f.Name, out v)) f.SetValue(obj, ReadValue(v, f.FieldType));
				else if (f.GetValue(obj) == null) f.SetValue(obj, ReadValue(null, f.FieldType));
			}
			return obj;
		}

		private static object Parse(string s, ref int i)
		{
			SkipWs(s, ref i);
			if (i >= s.Length) throw new ArgumentException("JSON parse error: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				Dictionary<string, object> d = new Dictionary<string, object>();
				++i;
				SkipWs(s, ref i);
				if (s[i] == '}') { ++i; return d; }
				while (true)
				{
					SkipWs(s, ref i);
					string key = ParseString(s, ref i);
					SkipWs(s, ref i);
					Expect(s, ref i, ':');
					d[key] = Parse(s, ref i);
					SkipWs(s, ref i);
					if (s[i] == ',') { ++i; continue; }
					Expect(s, ref i, '}');
					return d;
				}
			}
			if (c == '[')
			{
				List<object> l = new List<object>();
				++i;
				SkipWs(s, ref i);
				if (s[i] == ']') { ++i; return l; }
				while (true)
				{
					l.Add(Parse(s, ref i));
					SkipWs(s, ref i);
					if (s[i] == ',') { ++i; continue; }
					Expect(s, ref i, ']');
					return l;
				}
			}
			if (c == '"') return ParseString(s, ref i);
			if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
			if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
			if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) ++i;
			if (start == i) throw new ArgumentException("JSON parse error at " + i);
			return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static string ParseString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder sb = new StringBuilder();
			while (s[i] != '"')
			{
				char c = s[i++];
				if (c != '\\') { sb.Append(c); continue; }
				c = s[i++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
					default: sb.Append(c); break;
				}
			}
			++i;
			return sb.ToString();
		}

		private static void SkipWs(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) ++i;
		}

		private static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c) throw new ArgumentException("JSON parse error: expected '" + c + "' at " + i);
			++i;
		}
	}
}
