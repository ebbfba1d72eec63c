/*
 * Base for a save-target enumeration whose values carry a file path. Each closed type T gets its
 * own GLOBAL_VARS value, built by reflection through T's (name, path) constructor even when that
 * constructor is non-public.
 */
using System;
using System.Reflection;

namespace Util {
	public class BaseSaveTarget<T> : CustomEnum<T>
			where T : BaseSaveTarget<T> {
		public readonly static T GLOBAL_VARS = CreateDescendant("GLOBAL VARS", "GlobalVars");

		public readonly string path_;

		protected BaseSaveTarget(string name, string path) : base(name) {
			if (name != null) {
				path_ = path;
			}
		}

		private static T CreateDescendant(string name, string path) {
			T result = (T)Activator.CreateInstance(typeof(T), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new object[] { name, path }, null);
			return result;
		}

		public string getPath() {
			return path_;
		}
	}
}
