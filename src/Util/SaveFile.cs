using System;
using UnityEngine;

namespace Util {
	/// <summary>
	/// The fields are public and marked for serialization so that Unity's JsonUtility can read and
	/// write them.
	/// </summary>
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
	/// Closed non-generic subclasses exist because Unity serialization does not handle open generic
	/// types.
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
}
