// Base of the game's leaderboard manager: sends scores to the leaderboard service and turns its
// rank answers into fractions of the board.
using System;
using LeaderboardStandIn;

namespace Util {
	public class BaseLeaderboardMgr<T> where T : BaseLeaderboardType<T> {
		protected BaseLeaderboardMgr() {
		}

		/// <summary>
		/// callback gets whether the score became the player's entry (the board keeps the best).
		/// </summary>
		public void setScore(T board, int score, Action<bool> callback) {
			LeaderboardService.Instance.submitScore(board.name_, score, callback);
		}

		/// <summary>
		/// callback gets rank / entry count (the 3rd of 100 gets 0.03), or -1 when the player has no
		/// entry on the board.
		/// </summary>
		public void getRankPercentage(T board, Action<float> callback) {
			LeaderboardService.Instance.requestPlayerRank(board.name_,
					(rank, count) => callback(rank > 0 ? (float)rank / count : -1f));
		}
	}
}
