// Stand-in for the Steam client (none can be had here): one local user whose unlocked achievements
// and cloud files are kept in <persistent data path>/SteamClient. Its overlay never opens on its own.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SteamStandIn {
	public class LocalSteamClient {
		public static readonly LocalSteamClient Instance = new LocalSteamClient();

		/// <summary>
		/// Raised from runCallbacks with whether the requested user stats could be read.
		/// </summary>
		public event Action<bool> userStatsReceived;

		private readonly Queue<Action> pendingCallbacks_ = new Queue<Action>();
		private readonly HashSet<string> unlockedAchievements_ = new HashSet<string>();
		private string folder_;
		private bool started_;
		private bool statsLoaded_;
		internal bool overlayOpen_;

		private LocalSteamClient() {
		}

		/// <summary>
		/// Logs the local user on; stats must be requested again after a start.
		/// </summary>
		public void start() {
			folder_ = Path.Combine(Application.persistentDataPath, "SteamClient");
			Directory.CreateDirectory(Path.Combine(folder_, "cloud"));
			started_ = true;
			statsLoaded_ = false;
			unlockedAchievements_.Clear();
			pendingCallbacks_.Clear();
		}

		public bool isOverlayOpen() {
			return started_ && overlayOpen_;
		}

		/// <summary>
		/// Delivers the answers queued since the last call, in order.
		/// </summary>
		public void runCallbacks() {
			while (pendingCallbacks_.Count > 0) {
				pendingCallbacks_.Dequeue()();
			}
		}

		/// <summary>
		/// The answer comes through userStatsReceived on a later runCallbacks. False when not started.
		/// </summary>
		public bool requestUserStats() {
			if (!started_) {
				return false;
			}
			pendingCallbacks_.Enqueue(() => {
				unlockedAchievements_.Clear();
				if (File.Exists(getAchievementsPath())) {
					unlockedAchievements_.UnionWith(File.ReadAllLines(getAchievementsPath()));
				}
				statsLoaded_ = true;
				userStatsReceived?.Invoke(true);
			});
			return true;
		}

		/// <summary>
		/// False until the user stats have been received.
		/// </summary>
		public bool isAchievementUnlocked(string name) {
			return statsLoaded_ && unlockedAchievements_.Contains(name);
		}

		/// <summary>
		/// Kept in memory until storeStats; false when the user stats have not been received.
		/// </summary>
		public bool setAchievement(string name) {
			if (!statsLoaded_) {
				return false;
			}
			// The client's own notification of an unlock, in place of the overlay's pop-up.
			if (unlockedAchievements_.Add(name)) {
				Debug.Log("steam: achievement unlocked " + name);
			}
			return true;
		}

		public bool storeStats() {
			if (!statsLoaded_) {
				return false;
			}
			File.WriteAllLines(getAchievementsPath(), unlockedAchievements_);
			return true;
		}

		/// <summary>
		/// This client keeps no stats besides achievements, so only includeAchievements clears
		/// anything; it is written at once.
		/// </summary>
		public bool resetAllStats(bool includeAchievements) {
			if (!started_) {
				return false;
			}
			if (includeAchievements) {
				unlockedAchievements_.Clear();
				File.WriteAllLines(getAchievementsPath(), unlockedAchievements_);
			}
			return true;
		}

		/// <summary>
		/// Cloud storage is on for the local user once the client runs.
		/// </summary>
		public bool isCloudEnabled() {
			return started_;
		}

		public bool fileExists(string fileName) {
			return File.Exists(getCloudPath(fileName));
		}

		public byte[] fileRead(string fileName) {
			return File.ReadAllBytes(getCloudPath(fileName));
		}

		/// <summary>
		/// The data is copied at the call; this local client writes it at once.
		/// </summary>
		public bool fileWriteAsync(string fileName, byte[] data) {
			string path = getCloudPath(fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
			return true;
		}

		private string getAchievementsPath() {
			return Path.Combine(folder_, "achievements.txt");
		}

		private string getCloudPath(string fileName) {
			return Path.Combine(folder_, "cloud", fileName);
		}
	}

	/// <summary>
	/// For the host only (the Player's input script, tests): stands for the person opening or closing
	/// the overlay. The game never calls this.
	/// </summary>
	public static class SteamClientHost {
		public static void SetOverlayOpen(bool open) {
			LocalSteamClient.Instance.overlayOpen_ = open;
		}
	}
}
