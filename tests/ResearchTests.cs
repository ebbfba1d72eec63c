// Research: the research window's buttons unlock a tower with tech; too little tech or too few
// trophies refuse it; picking a tower replaces the one of its group.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using GameUtil;
using Xunit;

public class ResearchTests
{
	// Each body is a fresh run of the game, the second on the first's saves; a script waits for the
	// menu (loading takes wall-clock time). The world map's TECH button opens the research window.
	private const string TO_RESEARCH = "0 wait GameModeState\n0.5 click 240 176\n0 wait WorldMapState\n1 click 425 281\n0 wait ResearchState\n";

	[Fact]
	public void UnlocksATowerThroughTheResearchWindow()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(ResearchTests), nameof(WinTheTutorialMaps), dir);
		Isolated.Run(typeof(ResearchTests), nameof(UnlockBoost), dir);
	}

	[Fact]
	public void RefusesAnUnlockWithoutTheTechOrTrophiesAndAPickReplacesItsGroupsTower()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(ResearchTests), nameof(WinTheTutorialMapsAndUnlockBoost), dir);
		Isolated.Run(typeof(ResearchTests), nameof(RefuseAndPick), dir);
	}

	private static string Run(int frames, string script)
	{
		return Isolated.Play(frames, script, TargetPlatform.DESKTOP_NO_STEAM, 0.05f);
	}

	/// <summary>The six tutorial maps won with the given trophies (4: three and the shield), and some
	/// tech (the stats window pays 10 a new trophy).</summary>
	private static void WinTutorialMaps(int[] trophies, uint tech)
	{
		Run(400, "0 wait GameModeState\n0.1 quit");
		for (int i = 0; i < trophies.Length; ++i)
		{
			PlayerMapStats map = PlayerStats.Instance.getMapStats(new MapId(i, MapType.NORMAL));
			map.setHasWon(true);
			map.setRegularTrophyCount(System.Math.Min(trophies[i], 3));
			map.setShieldTrophy(trophies[i] == 4);
		}
		PlayerStats.Instance.addEnergy(tech);
		PlayerStats.Instance.save();
	}

	private static void WinTheTutorialMaps()
	{
		WinTutorialMaps(new int[] { 3, 3, 3, 3, 3, 3 }, 60);
		SaveMgr.Instance.update(0f);
	}

	private static void UnlockBoost()
	{
		// Boost (15 trophies, 50 tech) is the first button of the UTILITY column above the default
		// one; its UNLOCK prompt's first choice unlocks it.
		string run = Run(500, TO_RESEARCH + "1 click 63 207\n1.5 screen\n2 click 240 165\n3 screen\n3.5 quit");
		Assert.Contains("\"Unlock \"Optimize\" for 50\"", run);
		Assert.Contains("\"OPTIMIZE EQUIPPED\"", run);
		Assert.True(PlayerStats.Instance.isTowerUnlocked(TowerType.BOOST_TOWER), run);
		Assert.True(PlayerStats.Instance.isSelected(TowerType.BOOST_TOWER), run);
		Assert.Equal(60u - 50u, PlayerStats.Instance.getEnergy());
	}

	private static void WinTheTutorialMapsAndUnlockBoost()
	{
		// 22 trophies; 50 tech is left after Boost.
		WinTutorialMaps(new int[] { 4, 4, 4, 4, 3, 3 }, 50);
		PlayerStats.Instance.unlockTower(TowerType.BOOST_TOWER);
		PlayerStats.Instance.selectTower(TowerType.BOOST_TOWER);
		SaveMgr.Instance.update(0f);
	}

	private static void RefuseAndPick()
	{
		// The second buttons of the DELAY and DEBUFF columns, then the default UTILITY tower.
		string run = Run(600, TO_RESEARCH + "1 click 115 201\n1.5 move 300 60\n2 click 168 195\n2.5 click 70 249\n5.5 screen\n6 quit");
		TowerType storm = TowerTypeGroup.SLOWING.getTypes()[1];     // 20 trophies, 55 tech
		TowerType status = TowerTypeGroup.STATUS.getTypes()[1];     // 25 trophies
		Assert.Contains("You require 5 more memory cores to unlock " + storm.getDisplayName(), run);
		Assert.Contains(status.getDisplayName() + " program available in 3 trophies", run);
		Assert.False(PlayerStats.Instance.isTowerUnlocked(storm));
		Assert.False(PlayerStats.Instance.isTowerUnlocked(status));
		Assert.Equal(50u, PlayerStats.Instance.getEnergy());

		List<TowerType> picked = PlayerStats.Instance.getTowerTypes();
		Assert.Equal(6, picked.Count);
		Assert.Same(TowerType.BASIC_TOWER, picked[TowerTypeGroup.UTILITY.val_]);
		Assert.False(PlayerStats.Instance.isSelected(TowerType.BOOST_TOWER));
		Assert.Contains("\"PING EQUIPPED\"", run);
	}
}
