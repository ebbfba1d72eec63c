/*
 * Per-map player record holding best score, trophy count, shield trophy, win flag and current loss
 * streak. The setters only ever improve the stored results, and losses count up until a win resets
 * them. ToString and FromString convert the record to and from one separator-joined line, so the
 * field order of the two must match.
 */
using System;

namespace Game
{
	public class PlayerMapStats
	{
		/// <summary>
		/// Stands for a map with no stored record: map id -1 and all results zero or false.
		/// </summary>
		public static readonly PlayerMapStats UNPLAYED_MAP_STATS = new PlayerMapStats(-1, 0, 0, false, false, 0);
		private static readonly string[] PLAYER_MAP_STATS_SEPERATOR = new string[]{"┴"};
		
		internal int mapId_;
		private int score_;
		private int trophies_;
		private bool shieldTrophy_;
		private bool won_;
		
		private int lossesSinceLastWin_;
		
		public PlayerMapStats(int mapId, int score, int trophies, bool shieldTrophy, bool won, int lossesSinceLastWin)
		{
			mapId_ = mapId;
			score_ = score;
			trophies_ = trophies;
			shieldTrophy_ = shieldTrophy;
			won_ = won;
			lossesSinceLastWin_ = lossesSinceLastWin;
		}
		
		
		public void clear()
		{
			score_ = 0;
			trophies_ = 0;
			shieldTrophy_ = false;
			won_ = false;
			lossesSinceLastWin_ = 0;
		}
		
		
		public bool hasWon()
		{
			return won_;
		}
		
		//Setters
		public void setHasWon(bool hasWon)
		{
			// Once won_ is true, a later false never clears it; a false only lengthens the loss
			// streak.
			if(hasWon)
			{
				won_ = hasWon;
				lossesSinceLastWin_ = 0; //Make sure to reset the loss streak
			}
			else
				addLoss();
		}
		
		public bool submitScore(int score)
		{
			// Keeps only the best score; an equal score is not counted as beaten and returns
			// false.
			if(score > score_) //Update the user's map score if beaten
			{
				score_ = score;
				return true;
			}
			
			//Unable to update our map score
			return false;
		}
		
		public void setRegularTrophyCount(int trophies)
		{
			//Update the user's map trophies if needed
			if(trophies > trophies_)
				trophies_ = trophies;
		}
		
		/// <summary>
		/// A false argument is ignored, so the shield trophy can only be removed by clear(), which
		/// also keeps mapId_.
		/// </summary>
		public void setShieldTrophy(bool hasShieldTrophy)
		{
			//Update the user's map shield trophy if won
			if(hasShieldTrophy)
				shieldTrophy_ = hasShieldTrophy;
		}
		
		public void addLoss()
		{
			++lossesSinceLastWin_;
		}
		
		
		//Getters
		public int getScore()
		{
			return score_;
		}
		
		public int getRegularTrophyCount()
		{
			return trophies_;
		}
		
		public bool hasShieldTrophy()
		{
			return shieldTrophy_;
		}
		
		public int getLosses()
		{
			return lossesSinceLastWin_;
		}
		
		internal static PlayerMapStats FromString(string data)
		{
			//0 - mapId, 1 - score, 2 - trophies, 3 - shieldTrophy, 4 - won, 5 - losses
			string[] dataArr = data.Split(PLAYER_MAP_STATS_SEPERATOR, StringSplitOptions.None);
			int mapId = int.Parse(dataArr[0]);
			int score = int.Parse(dataArr[1]);
			int trophies = int.Parse(dataArr[2]);
			bool shield = bool.Parse(dataArr[3]);
			bool won = bool.Parse(dataArr[4]);
			// Records with only five fields are still accepted and start with a zero loss streak.
			// Missing or non-numeric fields make the Parse calls throw.
			int losses = dataArr.Length >= 6 ? int.Parse(dataArr[5]) : 0;
			PlayerMapStats stats = new PlayerMapStats(mapId, score, trophies, shield, won, losses);
			return stats;
		}
		
		/// <summary>
		/// Writes the fields in the same order FromString reads them. bool.ToString gives "True" or
		/// "False", which bool.Parse accepts.
		/// </summary>
		public override string ToString()
		{
			string data = mapId_.ToString();
			data += PLAYER_MAP_STATS_SEPERATOR[0] + score_.ToString();
			data += PLAYER_MAP_STATS_SEPERATOR[0] + trophies_.ToString();
			data += PLAYER_MAP_STATS_SEPERATOR[0] + shieldTrophy_.ToString();
			data += PLAYER_MAP_STATS_SEPERATOR[0] + won_.ToString();
			data += PLAYER_MAP_STATS_SEPERATOR[0] + lossesSinceLastWin_.ToString();
			return data;
		}
	}
}
