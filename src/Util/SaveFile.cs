/*
 * Holds saved values as lists of key/value records, one list per value type, instead of
 * dictionaries, which JsonUtility does not serialize. Getters and setters look a key up only in
 * their own type's list, while hasKey and deleteKey cover all four lists. So one key can hold
 * values of several types at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Util {
	[Serializable]
	public class KVPair<K, V> {
		[SerializeField]
		public K key_;
		[SerializeField]
		public V val_;

		public KVPair(K key, V value) {
			key_ = key;
			val_ = value;
		}
	}

	/// <summary>
	/// Gives each of the four lists a fixed, non-generic element type.
	/// </summary>
	[Serializable]
	public class StringData : KVPair<string, string> {
		public StringData(string key, string value) : base(key, value) { }
	}

	[Serializable]
	public class IntData : KVPair<string, int> {
		public IntData(string key, int value) : base(key, value) { }
	}

	[Serializable]
	public class FloatData : KVPair<string, float> {
		public FloatData(string key, float value) : base(key, value) { }
	}

	[Serializable]
	public class BoolData : KVPair<string, bool> {
		public BoolData(string key, bool value) : base(key, value) { }
	}

	/// <summary>
	/// The key/value store of one save target, one list per value type, read and written whole
	/// through JsonUtility.
	/// </summary>
	[Serializable]
	public class SaveFile {
		[SerializeField]
		public List<StringData> strings_ = new List<StringData>();
		[SerializeField]
		public List<IntData> ints_ = new List<IntData>();
		[SerializeField]
		public List<FloatData> floats_ = new List<FloatData>();
		[SerializeField]
		public List<BoolData> bools_ = new List<BoolData>();

		public bool hasKey(string key) {
			return strings_.Exists(d => d.key_ == key) || ints_.Exists(d => d.key_ == key) ||
				floats_.Exists(d => d.key_ == key) || bools_.Exists(d => d.key_ == key);
		}

		public void deleteKey(string key) {
			// Removes every record with this key from every list, whatever its type.
			strings_.RemoveAll(d => d.key_ == key);
			ints_.RemoveAll(d => d.key_ == key);
			floats_.RemoveAll(d => d.key_ == key);
			bools_.RemoveAll(d => d.key_ == key);
		}

		public string getString(string key, string defaultVal) {
			return GetValue(strings_, key, defaultVal);
		}
		public void setString(string key, string val) {
			SetValue(strings_, key, val, () => new StringData(key, val));
		}

		public int getInt(string key, int defaultVal) {
			return GetValue(ints_, key, defaultVal);
		}
		public void setInt(string key, int val) {
			SetValue(ints_, key, val, () => new IntData(key, val));
		}

		public float getFloat(string key, float defaultVal) {
			return GetValue(floats_, key, defaultVal);
		}
		public void setFloat(string key, float val) {
			SetValue(floats_, key, val, () => new FloatData(key, val));
		}

		public bool getBool(string key, bool defaultVal) {
			return GetValue(bools_, key, defaultVal);
		}
		public void setBool(string key, bool val) {
			SetValue(bools_, key, val, () => new BoolData(key, val));
		}

		/// <summary>
		/// Searches the list in order; the first record with the key wins, and a missing key
		/// returns defaultVal.
		/// </summary>
		private static V GetValue<D, V>(List<D> list, string key, V defaultVal) where D : KVPair<string, V> {
			D data = list.Find(d => d.key_ == key);
			return data != null ? data.val_ : defaultVal;
		}

		/// <summary>
		/// Updates the first matching record in place. Otherwise create builds a record of the
		/// concrete subtype, because the generic D cannot be constructed with arguments directly.
		/// </summary>
		private static void SetValue<D, V>(List<D> list, string key, V val, Func<D> create) where D : KVPair<string, V> {
			D data = list.Find(d => d.key_ == key);
			if (data != null) {
				data.val_ = val;
			} else {
				list.Add(create());
			}
		}
	}
}
