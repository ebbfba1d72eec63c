// Base of the game's leaderboard kinds: each is a named board of the leaderboard service.
namespace Util {
	public class BaseLeaderboardType<T> : CustomEnum<T>
			where T : BaseLeaderboardType<T> {
		/// <summary>
		/// name is the board's name on the leaderboard service.
		/// </summary>
		protected BaseLeaderboardType(string name) : base(name) {
		}
	}
}
