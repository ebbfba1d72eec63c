using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class LoadingTests
{
	[Fact]
	public void StartShowsTheLoadingScreenThenTheMenu()
	{
		Isolated.Run(typeof(LoadingTests), nameof(StartToMenu));
	}

	private static void StartToMenu()
	{
		// 0.25 s frames: the splash is over in a few frames while the managers' init, sliced by
		// wall-clock time, takes dozens, so the loading screen shows; the screen is printed each frame.
		StringBuilder script = new StringBuilder();
		for (int i = 1; i <= 60; ++i) script.Append(i * 0.25f).Append(" screen\n");
		string run = Isolated.Play(160, script.ToString(), TargetPlatform.DESKTOP_NO_STEAM, 0.25f);

		List<int> percents = Regex.Matches(run, "\"Loading +([0-9]+)%\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
		Assert.True(percents.Distinct().Count() >= 3, run);
		for (int i = 1; i < percents.Count; ++i) Assert.True(percents[i - 1] <= percents[i], run);
		foreach (string glyph in new[] { "–", "\\", "|", "/" }) Assert.Contains("  \"" + glyph + "\"", run);
		Assert.True(Regex.Matches(run, "\"~/[A-Za-z]+> ([^\"]+?)_?\"").Select(m => m.Groups[1].Value).Distinct().Count() >= 2, run);

		Assert.Contains("analytics event: game_loaded", run);
		Assert.Contains("state MenuState > GameModeState", run);
		// The background loadables (WorldMap's map list among them) are all loaded by then.
		Assert.True(Loading.LoadableMgr.Instance.isFinishedBackgroundLoad(), run);
		Assert.Equal(7, Game.WorldMap.GetMapCount(Game.MapType.NORMAL));
	}
}
