// Options over a game: a level changed in the options window is applied and kept in PlayerStats,
// and a way out through an ad break comes back to the game.
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Xunit;

public class OptionsTests
{
	// Campaign, server 1, start, then the options over the game.
	private const string TO_OPTIONS = "7 click 240 176\n10 click 62 123\n12 click 62 159\n";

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
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		StringWriter output = new StringWriter();
		// Escape opens the options; the sound button goes from High to Muted.
		List<Exception> errors = Player.Run(320, TO_OPTIONS + "14 key Escape\n15 click 265 122", TargetPlatform.DESKTOP_NO_STEAM, 0.05f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		Assert.Contains("state PlayState > OptionsState", run);
		Assert.Same(SoundLevel.MUTED, PlayerStats.Instance.getSoundLevel());
		Assert.Equal(0f, Sound.SoundMgr.Instance.getSfxVolume());
	}

	private static void RestartAfterAdBreak()
	{
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		StringWriter output = new StringWriter();
		// The touch pause button, the restart button, then RESTART in its prompt.
		List<Exception> errors = Player.Run(340, TO_OPTIONS + "14.5 click 458 19\n15.5 click 265 257\n16 click 240 159", TargetPlatform.MOBILE_WITH_ADS, 0.05f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		Assert.Contains("ad service: no SKIPPABLE ad to show", run);
		Assert.Same(PlayState.Instance, Glitch.Engine.Instance.getState());
	}
}
