/*
 * Keeps one key/value SaveFile per save target in memory, loads it lazily from Steam cloud or a
 * local file, and writes it back later. Setters change the in-memory SaveFile and flag its target.
 * update then serializes each flagged target to JSON and writes it whole, so several sets between
 * updates cost a single write. Reads and writes go either to the global target fixed by init or to
 * the current one picked by setSaveTarget, so those calls must run before any access that uses
 * them. Encrypted values are stored as ordinary strings: a hash prefix followed by ciphertext that
 * carries a timestamp.
 */
using UnityEngine;
using System.Text;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Util {
	public class BaseSaveMgr<T> where T : BaseSaveTarget<T> {
		private static readonly string TIMESTAMP_FORMAT = "yyyyMMddHHmmssfff";
		/// <summary>
		/// Always 17, the length of every timestamp this format produces; used to cut the timestamp
		/// off after decryption.
		/// </summary>
		private static readonly int TIMESTAMP_LENGTH = TIMESTAMP_FORMAT.Length;
		/// <summary>
		/// Length of an MD5 hash written in hex: 16 bytes, two characters each.
		/// </summary>
		private static readonly int HASH_LENGTH = 32;

		private bool integratesSteam_;

		private T globalSaveTarget_;
		private T currSaveTarget_;
		/// <summary>
		/// One slot per save-target value, null until that target's file is read; load treats null
		/// as not yet loaded.
		/// </summary>
		private List<SaveFile> saveFiles_ = ListUtil.CreateNulled<SaveFile>(CustomEnum<T>.SIZE.val_);
		/// <summary>
		/// Dirty flags by target index, set by every setter and by deleteValue, and cleared by
		/// update once the target is written.
		/// </summary>
		private List<bool> filesToSave_ = ListUtil.Create<bool>(CustomEnum<T>.SIZE.val_, false);

		protected BaseSaveMgr() {
		}

		public void init(T globalSaveTarget, bool integratesSteam) {
			globalSaveTarget_ = globalSaveTarget;
			integratesSteam_ = integratesSteam;
			load(globalSaveTarget);
		}

		public void setSaveTarget(T saveTarget) {
			currSaveTarget_ = saveTarget;
			// Switching back to a target that is already loaded keeps its in-memory values,
			// including changes not yet written.
			if (saveFiles_[currSaveTarget_] == null) {
				load(currSaveTarget_);
			}
		}

		public void update(float elapsedTime) {
			for (int i = 0; i < CustomEnum<T>.SIZE.val_; ++i) {
				// Only targets changed since the last pass are written; elapsedTime plays no part.
				if (filesToSave_[i]) {
					save(CustomEnum<T>.Typecast(i));
					filesToSave_[i] = false;
				}
			}
		}

		public T getCurrentSaveTarget() {
			return currSaveTarget_;
		}

		private T getSaveTarget(bool isGlobal) {
			return isGlobal ? globalSaveTarget_ : currSaveTarget_;
		}

		private string getFilePath(T save) {
			return Path.Combine(Application.persistentDataPath, save.getPath());
		}

		public bool hasValue(string varName, bool isGlobal = false) {
			return saveFiles_[getSaveTarget(isGlobal)].hasKey(varName);
		}

		public void deleteValue(string varName, bool isGlobal = false) {
			var saveTarget = getSaveTarget(isGlobal);
			saveFiles_[saveTarget].deleteKey(varName);
			filesToSave_[saveTarget] = true;
		}

		public bool getBool(string varName, bool defaultVal, bool isGlobal = false) {
			return saveFiles_[getSaveTarget(isGlobal)].getBool(varName, defaultVal);
		}
		public void setBool(string varName, bool val, bool isGlobal = false) {
			var saveTarget = getSaveTarget(isGlobal);
			saveFiles_[saveTarget].setBool(varName, val);
			filesToSave_[saveTarget] = true;
		}

		public int getInt(string varName, int defaultVal, bool isGlobal = false) {
			return saveFiles_[getSaveTarget(isGlobal)].getInt(varName, defaultVal);
		}
		public void setInt(string varName, int val, bool isGlobal = false) {
			var saveTarget = getSaveTarget(isGlobal);
			saveFiles_[saveTarget].setInt(varName, val);
			filesToSave_[saveTarget] = true;
		}

		public float getFloat(string varName, float defaultVal, bool isGlobal = false) {
			return saveFiles_[getSaveTarget(isGlobal)].getFloat(varName, defaultVal);
		}
		public void setFloat(string varName, float val, bool isGlobal = false) {
			var saveTarget = getSaveTarget(isGlobal);
			saveFiles_[saveTarget].setFloat(varName, val);
			filesToSave_[saveTarget] = true;
		}

		public string getString(string varName, string defaultVal, bool isGlobal = false) {
			return saveFiles_[getSaveTarget(isGlobal)].getString(varName, defaultVal);
		}
		public void setString(string varName, string val, bool isGlobal = false) {
			var saveTarget = getSaveTarget(isGlobal);
			saveFiles_[saveTarget].setString(varName, val);
			filesToSave_[saveTarget] = true;
		}

		public JsonNode getJson(string varName, bool isGlobal = false) {
			// A missing key yields "{}", which parses to an empty object.
			string rawStr = getString(varName, "{}", isGlobal);
			JsonNode result = Json.Parse(rawStr);
			return result;
		}
		public void setJson(string varName, JsonNode val, bool isGlobal = false) {
			string rawStr = val.ToMultiLineString();
			setString(varName, rawStr, isGlobal);
		}

		public bool getEncryptedBool(string varName, bool defaultVal, bool isGlobal = false) {
			// The default is turned into a string so it goes through the same parse as a stored
			// value.
			string str = getEncryptedString(varName, defaultVal.ToString(), isGlobal);
			return bool.Parse(str);
		}

		public void setEncryptedBool(string varName, bool val, bool isGlobal = false) {
			setEncryptedString(varName, val.ToString(), isGlobal);
		}

		public int getEncryptedInt(string varName, int defaultVal, bool isGlobal = false) {
			string str = getEncryptedString(varName, defaultVal.ToString(), isGlobal);
			return int.Parse(str);
		}

		public void setEncryptedInt(string varName, int val, bool isGlobal = false) {
			setEncryptedString(varName, val.ToString(), isGlobal);
		}

		public float getEncryptedFloat(string varName, float defaultVal, bool isGlobal = false) {
			string str = getEncryptedString(varName, defaultVal.ToString(), isGlobal);
			return float.Parse(str);
		}

		public void setEncryptedFloat(string varName, float val, bool isGlobal = false) {
			setEncryptedString(varName, val.ToString(), isGlobal);
		}

		public string getEncryptedString(string varName, string defaultVal, bool isGlobal = false) {
			// The stored layout is 32 hex hash characters followed by the ciphertext, and the hash
			// covers the ciphertext only. On a hash mismatch the default is returned instead of
			// the value.
			if (hasValue(varName, isGlobal)) {
				string content = getString(varName, string.Empty, isGlobal);
				string recordedHash = content.Substring(0, HASH_LENGTH);
				string encrypted = content.Substring(HASH_LENGTH);
				string computedHash = getHash(encrypted);
				if (recordedHash == computedHash) {
					string decrypted = EncryptionUtil.Decrypt(encrypted);
					// Drops the 17-character timestamp that setEncryptedString put in front of the
					// value before encrypting.
					string raw = decrypted.Substring(TIMESTAMP_LENGTH);
					return raw;
				}
			}
			return defaultVal;
		}

		public void setEncryptedString(string varName, string val, bool isGlobal = false) {
			// Putting the local time, to the millisecond, in front gives different plaintext for
			// repeated writes of the same value.
			string time = getTimeStamp();
			string encrypted = EncryptionUtil.Encrypt(time + val);
			string hash = getHash(encrypted);

			setString(varName, hash + encrypted, isGlobal);
		}

		public JsonNode getEncryptedJson(string varName, bool isGlobal = false) {
			string str = getEncryptedString(varName, "{}", isGlobal);
			return Json.Parse(str);
		}

		public void setEncryptedJson(string varName, JsonNode val, bool isGlobal = false) {
			setEncryptedString(varName, val.ToMultiLineString(), isGlobal);
		}

		private string getTimeStamp() {
			return DateTime.Now.ToString(TIMESTAMP_FORMAT);
		}

		private string getHash(string val) {
			string result;
			using (var md5 = MD5.Create()) {
				// BitConverter prints bytes as "AB-CD-..."; removing the dashes leaves 32
				// uppercase hex characters, matching HASH_LENGTH.
				result = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(val))).Replace("-", string.Empty);
			}
			return result;
		}

		private void load(T saveTarget) {
			// A target that is already loaded is never read again, so its in-memory changes are
			// not overwritten.
			if (saveFiles_[saveTarget.val_] == null) {
				// The cloud-or-local choice is made again on each load and each save.
				if (integratesSteam_ && SteamWrapper.Instance.canUseCloud()) {
					loadSteamSave(saveTarget);
				} else {
					loadLocalSave(saveTarget);
				}
			}		
		}

		private void loadSteamSave(T saveTarget) {
			SaveFile result;
			if (SteamWrapper.Instance.cloudFileExists(saveTarget.getPath())) {
				string str = SteamWrapper.Instance.getCloudFileContent(saveTarget.getPath());
				result = JsonUtility.FromJson<SaveFile>(str);
			} else {
				// A missing file gives an empty SaveFile, so every read returns its default.
				result = new SaveFile();
			}
			saveFiles_[saveTarget.val_] = result;
		}

		private void loadLocalSave(T saveTarget) {
			SaveFile result;
			if (FileUtils.FileExists(getFilePath(saveTarget))) {
				string str = FileUtils.ReadFileContent(getFilePath(saveTarget));
				result = JsonUtility.FromJson<SaveFile>(str);
			} else {
				result = new SaveFile();
			}
			saveFiles_[saveTarget.val_] = result;
		}

		private void save(T saveTarget) {
			// The whole SaveFile is serialized on every write, not just the changed keys.
			string content = JsonUtility.ToJson(saveFiles_[saveTarget]);
			Debug.Log("saved file");
			if (integratesSteam_ && SteamWrapper.Instance.canUseCloud()) {
				SteamWrapper.Instance.writeAsyncCloudFileContent(saveTarget.getPath(), content);
			} else {
				FileUtils.WriteFileContent(getFilePath(saveTarget), content);
			}
		}
	}
}
