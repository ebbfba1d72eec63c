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
	// The bodies run in fresh runs of the game, so the data folder reaches them here; the menu is up
	// well before 10 s at 0.05 s frames. The TECH button of the world map opens the research window.
	private const string DIR_VAR = "RESEARCH_TESTS_DIR";
	private const string TO_RESEARCH = "10 click 240 176\n11 click 425 281\n";

	[Fact]
	public void UnlocksATowerThroughTheResearchWindow()
	{
		Environment.SetEnvironmentVariable(DIR_VAR, Isolated.NewDataDir());
		Isolated.Run(typeof(ResearchTests), nameof(WinTheTutorialMaps));
		Isolated.Run(typeof(ResearchTests), nameof(UnlockBoost));
	}

	[Fact]
	public void RefusesAnUnlockWithoutTheTechOrTrophiesAndAPickReplacesItsGroupsTower()
	{
		Environment.SetEnvironmentVariable(DIR_VAR, Isolated.NewDataDir());
		Isolated.Run(typeof(ResearchTests), nameof(WinTheTutorialMapsAndUnlockBoost));
		Isolated.Run(typeof(ResearchTests), nameof(RefuseAndPick));
	}

	private static string Run(int frames, string script)
	{
		UnityEngine.Application.DataDir = Environment.GetEnvironmentVariable(DIR_VAR);
		StringWriter output = new StringWriter();
		List<Exception> errors = Player.Run(frames, script, TargetPlatform.DESKTOP_NO_STEAM, 0.05f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		return run;
	}

	/// <summary>The six tutorial maps won with the given trophies, each trophy paid in tech as the stats window pays it.</summary>
	private static void WinTutorialMaps(int[] trophies)
	{
		Run(200, string.Empty);
		for (int i = 0; i < trophies.Length; ++i)
		{
			PlayerMapStats map = PlayerStats.Instance.getMapStats(new MapId(i, MapType.NORMAL));
			map.setHasWon(true);
			map.setRegularTrophyCount(trophies[i]);
			PlayerStats.Instance.addEnergy((uint)trophies[i] * Trophy.TROPHY_ENERGY_VALUE);
		}
		PlayerStats.Instance.save();
	}

	private static void WinTheTutorialMaps()
	{
		WinTutorialMaps(new int[] { 3, 3, 3, 3, 3, 3 });
		SaveMgr.Instance.update(0f);
	}

	private static void UnlockBoost()
	{
		// Boost (15 trophies, 50 tech) is the first button of the UTILITY column above the default
		// one; its UNLOCK prompt's first choice unlocks it.
		string run = Run(300, TO_RESEARCH + "12.5 click 63 207\n13 screen\n13.5 click 240 165\n14 screen");
		Assert.Contains("\"Unlock \"Optimize\" for 50\"", run);
		Assert.Contains("\"OPTIMIZE EQUIPPED\"", run);
		Assert.True(PlayerStats.Instance.isTowerUnlocked(TowerType.BOOST_TOWER), run);
		Assert.True(PlayerStats.Instance.isSelected(TowerType.BOOST_TOWER), run);
		Assert.Equal(180u - 50u, PlayerStats.Instance.getEnergy());
	}

	private static void WinTheTutorialMapsAndUnlockBoost()
	{
		// 22 trophies; after Boost 50 tech is left.
		WinTutorialMaps(new int[] { 4, 4, 4, 4, 3, 3 });
		PlayerStats.Instance.removeEnergy(PlayerStats.Instance.getEnergy() - 50);
		PlayerStats.Instance.unlockTower(TowerType.BOOST_TOWER);
		PlayerStats.Instance.selectTower(TowerType.BOOST_TOWER);
		SaveMgr.Instance.update(0f);
	}

	private static void RefuseAndPick()
	{
		TowerType storm = TowerTypeGroup.SLOWING.getTypes()[1];     // 20 trophies, 55 tech
		TowerType status = TowerTypeGroup.STATUS.getTypes()[1];     // 25 trophies
		// The second buttons of the DELAY and DEBUFF columns, then the default UTILITY tower.
		string run = Run(360, TO_RESEARCH + "12.5 click 115 201\n13 move 300 60\n13.5 click 168 195\n14 click 70 249\n17 screen");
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
