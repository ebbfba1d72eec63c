// World map: choosing the first map from a started game; where ads are supported a map start
// costs wifi, too little wifi opens the add-wifi screen, whose daily bonus refills it and whose
// offers pay only when the ad is watched or the store is paid.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using GameUtil;
using Xunit;

public class WorldMapTests
{
	// Each body is a fresh run of the game (two runs on one data folder restart it on the first's
	// saves); a script waits for the menu (loading takes wall-clock time) and quits when done.
	private const string TO_MAP = "0 wait GameModeState\n0.5 click 240 176\n0 wait WorldMapState\n";
	[Fact]
	public void ChoosesTheFirstMapFromAStartedGame()
	{
		Isolated.Run(typeof(WorldMapTests), nameof(FirstMap));
	}

	[Fact]
	public void TooLittleWifiOpensTheAddWifiScreenWhoseBonusPaysTheMapStart()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(WorldMapTests), nameof(WinFirstMapWithNoWifiLeft), dir);
		Isolated.Run(typeof(WorldMapTests), nameof(RetryFirstMap), dir);
	}

	[Fact]
	public void PaidPurchasesAddTheSmallPackAndTheFullUnlockEndsTheWifiCost()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(WorldMapTests), nameof(WinFirstMapWithNoWifiLeft), dir);
		Isolated.Run(typeof(WorldMapTests), nameof(BuyWifiAndStartFirstMap), dir);
	}

	private static string Run(int frames, string script, TargetPlatform platform)
	{
		return Isolated.Play(frames, script, platform, 0.05f);
	}

	private static void FirstMap()
	{
		// CAMPAIGN; the map opens with the first map chosen, so a click on its button starts it.
		string run = Run(400, TO_MAP + "1 click 62 158\n0 wait PlayState\n0.5 quit", TargetPlatform.DESKTOP_NO_STEAM);
		Assert.True(Glitch.Engine.Instance.getState() == PlayState.Instance, run);
		MapData map = GameMgr.Instance.getCurrentMapData();
		Assert.Equal(0, map.getMapIndex());
		Assert.Equal(MapType.NORMAL, map.getMapType());
	}

	private static void WinFirstMapWithNoWifiLeft()
	{
		Run(400, "0 wait GameModeState\n0.1 quit", TargetPlatform.MOBILE_WITH_ADS);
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
		// Starting the won first map with no wifi opens the add-wifi screen instead; it gives the
		// bonus that was due; WATCH AD, $0.99 and FULL UNLOCK give nothing when no ad is watched and
		// nothing paid, and after its BACK the same start takes the retry price.
		string run = Run(500, TO_MAP + "1 click 62 158\n1.5 click 62 158\n0 wait AddWifiState\n1 screen\n1.1 click 90 160\n" +
			"1.2 click 290 160\n1.3 click 390 160\n1.5 click 45 291\n" +
			"0 wait WorldMapState\n1 click 62 158\n0 wait PlayState\n0.5 quit", TargetPlatform.MOBILE_WITH_ADS);
		int addWifi = run.IndexOf("state WorldMapState > AddWifiState");
		Assert.True(addWifi >= 0 && addWifi < run.IndexOf("state PlayState"), run);
		Assert.Contains("\"NEXT BONUS :\"", run);
		Assert.Matches("\"(24:00:00|23:59:[0-9]{2})\"", run);
		Assert.True(Glitch.Engine.Instance.getState() == PlayState.Instance, run);
		Assert.Equal(GameMgr.GetDailyWifiCount() - GameMgr.GetRetryWifiCost(), PlayerStats.Instance.getWifi());
	}

	private static void BuyWifiAndStartFirstMap()
	{
		// The store made to pay: $0.99, then FULL UNLOCK, BACK; the world map, left and opened again
		// with no wifi counter, then starts the first map for free.
		StoreStandIn.StoreService.Instance.payPurchases();
		string run = Run(600, TO_MAP + "1 click 62 158\n1.5 click 62 158\n0 wait AddWifiState\n1 click 290 160\n1.5 click 390 160\n" +
			"2 click 45 291\n0 wait WorldMapState\n1 key Escape\n0 wait GameModeState\n1 click 240 176\n0 wait WorldMapState\n1 click 62 158\n1.5 click 62 158\n0 wait PlayState\n0.5 quit", TargetPlatform.MOBILE_WITH_ADS);
		Assert.True(Glitch.Engine.Instance.getState() == PlayState.Instance, run);
		Assert.False(AdMgr.Instance.isAdSupported(), run);
		Assert.Equal(GameMgr.GetDailyWifiCount() + GameMgr.GetSmallWifiPackCount(), PlayerStats.Instance.getWifi());
	}
}
