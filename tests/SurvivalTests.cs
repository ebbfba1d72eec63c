// Survival: from the menu through research to the survival map, waves until the base falls, the
// score kept and sent to the leaderboard, and its rank among the board's scores shown in the menu.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Xunit;

public class SurvivalTests
{
	[Fact]
	public void SurvivalRunsUntilTheBaseFallsAndItsScoreIsKeptAndRanked()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(SurvivalTests), nameof(FinishTutorial), dir);
		// Other players on the board: one above any score of a one-program game, three below.
		File.WriteAllText(Path.Combine(dir, "Leaderboards.txt"), "Survival_01\ta\t100000\nSurvival_01\tb\t1\nSurvival_01\tc\t1\nSurvival_01\td\t1\n");
		Isolated.Run(typeof(SurvivalTests), nameof(PlayUntilTheBaseFalls), dir);
		Isolated.Run(typeof(SurvivalTests), nameof(RestartKeepsTheScore), dir);
	}

	private static string Run(int frames, string script)
	{
		return Isolated.Play(frames, script, TargetPlatform.DESKTOP_NO_STEAM, 0.1f);
	}

	private static void FinishTutorial()
	{
		Run(300, "0 wait GameModeState\n0.1 quit");
		// The last tutorial map won, as a played game would save it.
		PlayerStats.Instance.getMapStats(MapId.LAST_TUTORIAL_MAP).setHasWon(true);
		PlayerStats.Instance.save();
		GameUtil.SaveMgr.Instance.update(0f);
	}

	private static void PlayUntilTheBaseFalls()
	{
		// SURVIVAL, OK in research, one Ping, START; then the stats window's menu button, clicked
		// until the base has fallen and the window is up.
		string run = Run(1500, "0 wait GameModeState\n1 click 240 221\n0 wait ResearchState\n1 click 240 241\n" +
			"0 wait SurvivalState\n1 click 117 307\n1.5 click 150 130\n2 click 240 16\n" +
			"30 click 263 195\n45 click 263 195\n60 click 263 195\n90 click 263 195\n0 wait GameModeState\n1.5 screen\n2 quit");
		Assert.Contains("state SurvivalState", run);
		// The survival game ends only when the base falls, a loss that still submits the score.
		Assert.Contains("survival_1_completed {Won=False", run);
		Assert.Contains("survival score submitted", run);

		int score = PlayerStats.Instance.getMapStats(MapId.SURVIVAL_MAP).getScore();
		Assert.True(score > 1, run);
		Assert.Contains("Survival_01\tlocal\t" + score, File.ReadAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "Leaderboards.txt")));
		// 2nd of 5: 0.4, shown as the top 50 %.
		Assert.Contains("\"HIGH SCORE\\n" + score + "\\nTOP 50%\"", run);
	}

	private static void RestartKeepsTheScore()
	{
		string run = Run(300, "0 wait GameModeState\n1.5 screen\n2 quit");
		int score = PlayerStats.Instance.getMapStats(MapId.SURVIVAL_MAP).getScore();
		Assert.Contains("\"HIGH SCORE\\n" + score + "\\nTOP 50%\"", run);
	}
}
