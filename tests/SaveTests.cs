// Saving: progress kept in PlayerStats is written through SaveMgr and comes back on the next start
// of the game (a new process), from the local file or, with Steam, from the cloud; an
// encrypted value changed by hand reads as its default; settings of the older store move into it.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using GameUtil;
using Xunit;

public class SaveTests
{
	// The bodies run in new processes of the game, which get the platform from here.
	private const string PLATFORM_VAR = "SAVE_TESTS_PLATFORM";
	// SaveTarget.LOCAL_SAVE_01's file; the test's own code keeps off the game's types.
	private const string SLOT_FILE = "local_01";

	[Theory]
	[InlineData("DESKTOP_NO_STEAM")]
	[InlineData("DESKTOP")]
	public void ProgressComesBackOnTheNextStart(string platform)
	{
		string dir = Isolated.NewDataDir();
		Environment.SetEnvironmentVariable(PLATFORM_VAR, platform);
		Isolated.Run(typeof(SaveTests), nameof(MakeProgress), dir);
		Assert.Equal(platform == "DESKTOP", File.Exists(Path.Combine(dir, "SteamClient", "cloud", SLOT_FILE)));
		Assert.Equal(platform != "DESKTOP", File.Exists(Path.Combine(dir, SLOT_FILE)));
		Isolated.Run(typeof(SaveTests), nameof(FindProgress), dir);
	}

	[Fact]
	public void TamperedEncryptedValueReadsAsDefault()
	{
		string dir = Isolated.NewDataDir();
		Environment.SetEnvironmentVariable(PLATFORM_VAR, "DESKTOP_NO_STEAM");
		Isolated.Run(typeof(SaveTests), nameof(MakeProgress), dir);
		// One character of the energy's ciphertext (after its 32-character hash) is changed.
		string path = Path.Combine(dir, SLOT_FILE);
		string save = File.ReadAllText(path);
		int at = save.IndexOf("\"Energy\",\"val_\":\"") + "\"Energy\",\"val_\":\"".Length + 32;
		File.WriteAllText(path, save.Substring(0, at) + (save[at] == 'A' ? 'B' : 'A') + save.Substring(at + 1));
		Isolated.Run(typeof(SaveTests), nameof(FindTamperedEnergy), dir);
	}

	[Fact]
	public void LegacySettingsMoveIntoTheSave()
	{
		Environment.SetEnvironmentVariable(PLATFORM_VAR, "DESKTOP_NO_STEAM");
		Isolated.Run(typeof(SaveTests), nameof(MigrateMusicLevel));
	}

	private static void Start()
	{
		TargetPlatform platform = (TargetPlatform)Enum.Parse(typeof(TargetPlatform), Environment.GetEnvironmentVariable(PLATFORM_VAR));
		Assert.Contains("state MenuState", Isolated.Play(300, "0 wait GameModeState\n0.1 quit", platform, 0.1f));
	}

	private static void MakeProgress()
	{
		Start();
		PlayerStats stats = PlayerStats.Instance;
		Assert.False(stats.isTowerUnlocked(TowerType.BOOST_TOWER));
		stats.setSoundLevel(SoundLevel.LOW);
		stats.setFramerate(FramerateLevel.HIGH_60);
		stats.addEnergy(120);
		stats.removeWifi(2);
		stats.unlockTower(TowerType.BOOST_TOWER);
		stats.selectTower(TowerType.BOOST_TOWER);
		PlayerMapStats map = stats.getMapStats(MapId.NORMAL_MAP_1);
		map.setHasWon(true);
		map.setRegularTrophyCount(2);
		map.setShieldTrophy(true);
		stats.save();
		SaveMgr.Instance.update(0f);
	}

	private static void FindProgress()
	{
		Start();
		PlayerStats stats = PlayerStats.Instance;
		Assert.Same(SoundLevel.LOW, stats.getSoundLevel());
		Assert.Equal(60, UnityEngine.Application.targetFrameRate);
		Assert.Equal(120u, stats.getEnergy());
		Assert.Equal(10u, stats.getWifi());
		Assert.True(stats.isTowerUnlocked(TowerType.BOOST_TOWER));
		Assert.True(stats.isSelected(TowerType.BOOST_TOWER));
		Assert.True(stats.hasFinishedMap(MapId.NORMAL_MAP_1));
		Assert.Equal(3, stats.getTrophiesUnlocked());
	}

	private static void FindTamperedEnergy()
	{
		Start();
		Assert.Equal(0u, PlayerStats.Instance.getEnergy());
		Assert.Equal(10u, PlayerStats.Instance.getWifi());
	}

	private static void MigrateMusicLevel()
	{
		// A music level kept by the older store (PlayerPrefs) before the first start.
		Util.PersistenceMgr.Instance.setString("MusicLevel", SoundLevel.LOW.ToString());
		Start();
		Assert.Same(SoundLevel.LOW, PlayerStats.Instance.getMusicLevel());
		Assert.Equal(SoundLevel.LOW.getSoundMultiplier(), Sound.SoundMgr.Instance.getMusicVolume());
	}
}
