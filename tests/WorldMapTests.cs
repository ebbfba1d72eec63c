// World map: choosing the first map from a started game; where ads are supported a map start
// costs wifi, too little wifi opens the add-wifi screen, whose daily bonus refills it.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using GameUtil;
using Xunit;

public class WorldMapTests
{
	// The bodies run in fresh runs of the game, so the data folder reaches them here; the menu is up
	// well before 10 s at 0.05 s frames.
	private const string DIR_VAR = "WORLD_MAP_TESTS_DIR";

	[Fact]
	public void ChoosesTheFirstMapFromAStartedGame()
	{
		Isolated.Run(typeof(WorldMapTests), nameof(FirstMap));
	}

	[Fact]
	public void TooLittleWifiOpensTheAddWifiScreenWhoseBonusPaysTheMapStart()
	{
		Environment.SetEnvironmentVariable(DIR_VAR, Isolated.NewDataDir());
		Isolated.Run(typeof(WorldMapTests), nameof(WinFirstMapWithNoWifiLeft));
		Isolated.Run(typeof(WorldMapTests), nameof(RetryFirstMap));
	}

	private static string Run(int frames, string script, TargetPlatform platform)
	{
		StringWriter output = new StringWriter();
		List<Exception> errors = Player.Run(frames, script, platform, 0.05f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		return run;
	}

	private static void FirstMap()
	{
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		// CAMPAIGN, then the first map's button: one click selects it, the next starts it.
		string run = Run(280, "10 click 240 176\n11 click 62 158\n11.5 click 62 158", TargetPlatform.DESKTOP_NO_STEAM);
		Assert.True(Glitch.Engine.Instance.getState() == PlayState.Instance, run);
		MapData map = GameMgr.Instance.getCurrentMapData();
		Assert.Equal(0, map.getMapIndex());
		Assert.Equal(MapType.NORMAL, map.getMapType());
	}

	private static void WinFirstMapWithNoWifiLeft()
	{
		UnityEngine.Application.DataDir = Environment.GetEnvironmentVariable(DIR_VAR);
		Run(200, string.Empty, TargetPlatform.MOBILE_WITH_ADS);
		PlayerMapStats map = PlayerStats.Instance.getMapStats(MapId.NORMAL_MAP_1);
		map.setHasWon(true);
		map.setRegularTrophyCount(1);
		PlayerStats.Instance.removeWifi(PlayerStats.Instance.getWifi());
		// The last daily bonus is stored as PlayerStats stores it, 26 hours ago.
		SaveMgr.Instance.setEncryptedString("LastDailyWifi", DateTime.Now.AddHours(-26).ToString());
		PlayerStats.Instance.save();
		SaveMgr.Instance.update(0f);
	}

	private static void RetryFirstMap()
	{
		UnityEngine.Application.DataDir = Environment.GetEnvironmentVariable(DIR_VAR);
		// Starting the won first map with no wifi opens the add-wifi screen instead; it gives the
		// bonus that was due, and after its BACK the same start takes the retry price.
		string run = Run(360, "10 click 240 176\n11 click 62 158\n11.5 click 62 158\n13 screen\n13.5 click 45 291\n15 click 62 158", TargetPlatform.MOBILE_WITH_ADS);
		int addWifi = run.IndexOf("state WorldMapState > AddWifiState");
		Assert.True(addWifi >= 0 && addWifi < run.IndexOf("state PlayState"), run);
		Assert.Contains("\"NEXT BONUS :\"", run);
		Assert.Matches("\"(24:00:00|23:59:[0-9]{2})\"", run);
		Assert.True(Glitch.Engine.Instance.getState() == PlayState.Instance, run);
		Assert.Equal(GameMgr.GetDailyWifiCount() - GameMgr.GetRetryWifiCost(), PlayerStats.Instance.getWifi());
	}
}
