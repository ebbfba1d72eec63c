// The game's only way to Steam: overlay, achievements and cloud files through the Steam client.
using System;
using System.Collections.Generic;
using System.Text;
using SteamStandIn;

namespace Util {
	/// <summary>
	/// Safe to call before init and on platforms without Steam: then the overlay is never active
	/// and there are no achievement stats. The Steam API is up before the game asks it, so asking
	/// for the cloud starts the client (the saves are loaded before init runs).
	/// </summary>
	public class SteamWrapper {
		public static readonly SteamWrapper Instance = new SteamWrapper();

		private readonly LocalSteamClient client_ = LocalSteamClient.Instance;
		private readonly List<Action<bool, bool>> achievementStatsListeners_ = new List<Action<bool, bool>>();
		private bool initialized_;
		private bool hasAchievementStats_;

		private SteamWrapper() {
			client_.userStatsReceived += onUserStatsReceived;
		}

		/// <summary>
		/// Starts the client. The achievement stats arrive through update when requestStats is set;
		/// otherwise the waiting listeners are told at once that no stats were requested.
		/// </summary>
		public void init(bool requestStats) {
			start();
			hasAchievementStats_ = false;
			if (!requestStats || !client_.requestUserStats()) {
				notifyAchievementStatsListeners(false, false);
			}
		}

		/// <summary>
		/// Call every frame: the client's answers are delivered here.
		/// </summary>
		public void update(float elapsedTime) {
			if (initialized_) {
				client_.runCallbacks();
			}
		}

		/// <summary>
		/// Asked of the client directly, so a state waiting on the overlay sees it close without
		/// calling update.
		/// </summary>
		public bool isOverlayActive() {
			return initialized_ && client_.isOverlayOpen();
		}

		public bool canUseCloud() {
			start();
			return client_.isCloudEnabled();
		}

		private void start() {
			if (!initialized_) {
				client_.start();
				initialized_ = true;
			}
		}

		public bool cloudFileExists(string fileName) {
			return client_.fileExists(fileName);
		}

		public string getCloudFileContent(string fileName) {
			return Encoding.UTF8.GetString(client_.fileRead(fileName));
		}

		public void writeAsyncCloudFileContent(string fileName, string content) {
			client_.fileWriteAsync(fileName, Encoding.UTF8.GetBytes(content));
		}

		public bool hasAchievementStats() {
			return hasAchievementStats_;
		}

		/// <summary>
		/// The listener is called once, with (received, triggered): whether the stats arrived, and
		/// whether they were requested at all.
		/// </summary>
		public void addAchievementStatsListener(Action<bool, bool> listener) {
			achievementStatsListeners_.Add(listener);
		}

		public bool isAchievementUnlocked(string name) {
			return client_.isAchievementUnlocked(name);
		}

		/// <summary>
		/// The unlock is stored at once.
		/// </summary>
		public void setAchievementUnlocked(string name) {
			if (client_.setAchievement(name)) {
				client_.storeStats();
			}
		}

		public void resetAllStats(bool includeAchievements) {
			if (initialized_) {
				client_.resetAllStats(includeAchievements);
			}
		}

		private void onUserStatsReceived(bool received) {
			hasAchievementStats_ = received;
			notifyAchievementStatsListeners(received, true);
		}

		private void notifyAchievementStatsListeners(bool received, bool triggered) {
			List<Action<bool, bool>> listeners = new List<Action<bool, bool>>(achievementStatsListeners_);
			achievementStatsListeners_.Clear();
			foreach (Action<bool, bool> listener in listeners) {
				listener(received, triggered);
			}
		}
	}
}
