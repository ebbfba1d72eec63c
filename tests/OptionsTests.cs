// Options over a game: a level changed in the options window is applied and kept in PlayerStats,
// and a way out through an ad break comes back to the game.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Xunit;

public class OptionsTests
{
	// Campaign, then server 1 into the game.
	private const string TO_PLAY = "0 wait GameModeState\n1 click 240 176\n0 wait WorldMapState\n1 click 62 123\n0 wait PlayState\n";

	[Fact]
	public void SoundLevelChangedInOptionsIsAppliedAndKept()
	{
		Isolated.Run(typeof(OptionsTests), nameof(ChangeSoundLevel));
	}

	[Fact]
	public void AdBreakBeforeARestartReturnsToTheGame()
	{
		Isolated.Run(typeof(OptionsTests), nameof(RestartAfterAdBreak));
	}

	private static void ChangeSoundLevel()
	{
		// Escape opens the options; the sound button goes from High to Muted.
		string run = Isolated.Play(400, TO_PLAY + "1 key Escape\n2 click 265 122\n2.5 quit", TargetPlatform.DESKTOP_NO_STEAM, 0.05f);
		Assert.Contains("state PlayState > OptionsState", run);
		Assert.Same(SoundLevel.MUTED, PlayerStats.Instance.getSoundLevel());
		Assert.Equal(0f, Sound.SoundMgr.Instance.getSfxVolume());
	}

	private static void RestartAfterAdBreak()
	{
		// The touch pause button, the restart button, then RESTART in its prompt.
		string run = Isolated.Play(400, TO_PLAY + "1 click 458 19\n2 click 265 257\n2.5 click 240 159\n0 wait PlayState\n1 quit", TargetPlatform.MOBILE_WITH_ADS, 0.05f);
		Assert.Contains("ad service: no SKIPPABLE ad to show", run);
		Assert.Same(PlayState.Instance, Glitch.Engine.Instance.getState());
	}
}
