// Achievements on the Steam platform: a won game unlocks those whose requirements it met and no
// other; the unlocks are kept in the game's save and given back to Steam on a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Util;
using Xunit;

public class AchievementTests
{
	[Fact]
	public void AWonGameUnlocksTheAchievementsItMetAndTheyAreKept()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(AchievementTests), nameof(WinThreeMaps), dir);
		Isolated.Run(typeof(AchievementTests), nameof(WinMap4WithOneRapidProgram), dir);
		// Steam forgets the unlocks; the game's own save still has them.
		File.Delete(Path.Combine(dir, "SteamClient", "achievements.txt"));
		Isolated.Run(typeof(AchievementTests), nameof(RestartGivesTheUnlocksBack), dir);
	}

	private static string Run(int frames, string script)
	{
		return Isolated.Play(frames, script, TargetPlatform.DESKTOP, 0.1f);
	}

	private static void WinThreeMaps()
	{
		Run(300, "0 wait GameModeState\n0.1 quit");
		// The first three maps won, as played games would save them: map 4 brings the Rapid group.
		for (int i = 0; i < 3; ++i)
		{
			PlayerStats.Instance.getMapStats(new MapId(i, MapType.NORMAL)).setHasWon(true);
		}
		PlayerStats.Instance.save();
		GameUtil.SaveMgr.Instance.update(0f);
	}

	private static void WinMap4WithOneRapidProgram()
	{
		// Server 4: two Loops (the Rapid group), then a restart from the options; in the new game
		// one Loop and five Pings, START, each wave skipped, a win.
		string run = Run(1400, "0 wait GameModeState\n1 click 240 176\n0 wait WorldMapState\n1.5 click 240 164\n" +
			"0 wait PlayState\n1 click 279 307\n1.5 click 150 130\n2 click 279 307\n2.5 click 150 190\n" +
			"3.5 key Escape\n4.5 click 265 229\n5 click 240 159\n" +
			"0 wait PlayState\n1.5 click 279 307\n2 click 150 130\n2.5 click 117 307\n3 click 150 190\n" +
			"3.5 click 117 307\n4 click 200 130\n4.5 click 117 307\n5 click 200 190\n5.5 click 117 307\n6 click 250 110\n" +
			"6.5 click 117 307\n7 click 250 210\n8 click 240 16\n30 click 240 16\n55 click 240 16\n80 click 240 16\n95 quit");
		Assert.Contains("normal_4_completed {Won=True", run);
		Assert.True(SteamWrapper.Instance.isAchievementUnlocked("ACH_FIRST_WIN"), run);
		// Two Rapid programs were built, but not in the game that was won.
		Assert.False(SteamWrapper.Instance.isAchievementUnlocked("ACH_RAPID_WIN"), run);
		bool scored1000 = PlayerStats.Instance.getMapStats(MapId.NORMAL_MAP_4).getScore() >= 1000;
		Assert.Equal(scored1000, SteamWrapper.Instance.isAchievementUnlocked("ACH_SCORE_1000"));
	}

	private static void RestartGivesTheUnlocksBack()
	{
		string run = Run(300, "0 wait GameModeState\n1 quit");
		Assert.True(SteamWrapper.Instance.isAchievementUnlocked("ACH_FIRST_WIN"), run);
		Assert.False(SteamWrapper.Instance.isAchievementUnlocked("ACH_RAPID_WIN"), run);
	}
}
