// Play: the first map from a started game to its end; builds refused and made, waves skipped,
// creatures killed by the towers, the win with its score and trophies saved and kept on a restart;
// a slowing effect shown as a loss.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Xunit;

public class PlayTests
{
	[Fact]
	public void PlaysTheFirstMapToAWinAndKeepsItsTrophies()
	{
		// Two runs of the game, the second on the first's saves.
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(PlayTests), nameof(WinFirstMap), dir);
		Isolated.Run(typeof(PlayTests), nameof(RestartKeepsTheWin), dir);
	}

	[Fact]
	public void AMultiplierBelowOneIsShownAsALoss()
	{
		// As a slowing program's info shows its effect: half speed is a loss of 50%.
		List<Description> shown = new StatAlteration(StatType.SPD, new StatModifier(0f, 0.5f)).getDescriptions();
		Assert.Single(shown);
		Assert.Same(DescriptionType.DEBUFF, shown[0].getType());
		Assert.Equal("-50%", shown[0].getDescription());
	}

	private static string Run(int frames, string script)
	{
		return Isolated.Play(frames, script, TargetPlatform.DESKTOP_NO_STEAM, 0.1f);
	}

	private static void WinFirstMap()
	{
		// CAMPAIGN, SERVER 1; then Ping (the first build button): once on the cell pair that would
		// close the only gap of the wall, then five times beside the path, a sixth with no credits
		// left; START, then SKIP (the same button) as soon as its cooldown allows; a click closes
		// the UNLOCKED window that the first win shows.
		string run = Run(700, "0 wait GameModeState\n1 click 240 176\n0 wait WorldMapState\n1 click 62 123\n1.5 click 62 123\n" +
			"0 wait PlayState\n3 click 103 307\n3.5 click 240 160\n4.5 screen\n" +
			"5 click 297 141\n5.5 click 103 307\n6 click 297 200\n6.5 click 103 307\n7 click 354 141\n" +
			"7.5 click 103 307\n8 click 354 200\n8.5 click 103 307\n9 click 183 122\n" +
			"10 click 103 307\n10.5 click 183 220\n11.5 screen\n12 rdown 183 220\n12.1 rup 183 220\n" +
			"13 click 240 16\n15 click 240 16\n21 click 240 16\n27 click 240 16\n33 click 240 16\n45 click 240 240\n55 quit");
		Assert.Contains("state PlayState", run);
		Assert.Contains("\"~/Error> Cannot block path\"", run);
		Assert.Contains("\"~/Error> Not enough data credits\"", run);
		Assert.Contains("Won=True", run);

		PlayerMapStats map = PlayerStats.Instance.getMapStats(MapId.NORMAL_MAP_1);
		Assert.True(map.hasWon(), run);
		// 12 glitches at 50 each, more for the skipped time, x1.25 with no shield lost.
		Assert.True(map.getScore() > 750, run);
		Assert.Equal(3, map.getRegularTrophyCount());
		Assert.True(map.hasShieldTrophy(), run);
		// The VICTORY window, once UNLOCKED is closed, pays tech for the four new trophies; the
		// energy picked up in the game adds 1 a click, fewer than ten here.
		Assert.InRange(PlayerStats.Instance.getEnergy() - 4 * Trophy.TROPHY_ENERGY_VALUE, 0u, Trophy.TROPHY_ENERGY_VALUE - 1);
	}

	private static void RestartKeepsTheWin()
	{
		Run(300, "0 wait GameModeState\n0.1 quit");
		PlayerMapStats map = PlayerStats.Instance.getMapStats(MapId.NORMAL_MAP_1);
		Assert.True(map.hasWon());
		Assert.Equal(4, PlayerStats.Instance.getTrophiesUnlocked());
	}
}
