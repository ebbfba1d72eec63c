using System;
using System.Collections.Generic;
using System.IO;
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
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		StringWriter output = new StringWriter();
		// 0.1 s frames: the splash ends before the managers finish, so the loading screen shows.
		List<Exception> errors = Player.Run(150, "2 screen\n2.5 screen\n3 screen", TargetPlatform.DESKTOP_NO_STEAM, 0.1f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		Assert.Matches("\"Loading +[0-9]+%\"", run);
		Assert.Matches("\"~/Log> [^\"]+\"", run);
		Assert.Contains("game_loaded", run);
		Assert.Contains("state MenuState", run);
	}
}
