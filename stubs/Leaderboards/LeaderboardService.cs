// Stand-in for the online leaderboard service (none can be had here): one entry per player and board,
// kept in Leaderboards.txt under the persistent data path; this machine's player is "local".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LeaderboardStandIn {
	public class LeaderboardService {
		public static readonly LeaderboardService Instance = new LeaderboardService();

		private static readonly string LOCAL_PLAYER = "local";

		private LeaderboardService() {
		}

		/// <summary>
		/// Keeps the player's best: onDone gets true when the score became the player's entry, false
		/// when an equal or higher one was already kept.
		/// </summary>
		public void submitScore(string board, int score, Action<bool> onDone) {
			List<string[]> entries = load();
			string[] entry = entries.Find(e => e[0] == board && e[1] == LOCAL_PLAYER);
			bool isKept = entry == null || int.Parse(entry[2]) < score;
			if (isKept) {
				entries.Remove(entry);
				entries.Add(new string[] { board, LOCAL_PLAYER, score.ToString() });
				File.WriteAllLines(getFilePath(), entries.Select(e => string.Join("\t", e)));
			}
			onDone(isKept);
		}

		/// <summary>
		/// onDone gets the player's 1-based rank on the board (0 when the player has no entry) and the
		/// board's entry count.
		/// </summary>
		public void requestPlayerRank(string board, Action<int, int> onDone) {
			List<string[]> entries = load().FindAll(e => e[0] == board);
			string[] entry = entries.Find(e => e[1] == LOCAL_PLAYER);
			int rank = entry == null ? 0 : 1 + entries.Count(e => int.Parse(e[2]) > int.Parse(entry[2]));
			onDone(rank, entries.Count);
		}

		/// <summary>
		/// Each line of the file is: board, player, score, separated by tabs.
		/// </summary>
		private List<string[]> load() {
			if (!File.Exists(getFilePath())) {
				return new List<string[]>();
			}
			return File.ReadAllLines(getFilePath()).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToList();
		}

		private string getFilePath() {
			return Path.Combine(Application.persistentDataPath, "Leaderboards.txt");
		}
	}
}
