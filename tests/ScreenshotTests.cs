/*
 * Counts the screenshot files a run leaves in the working folder: files there before are set
 * aside, Return and KeypadEnter should each save one, and the new ones are deleted before the
 * asserts so a failing run leaves none behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ScreenshotTests
{
	[Fact]
	public void EachEnterPressSavesOneScreenshot()
	{
		Isolated.Run(typeof(ScreenshotTests), nameof(TwoPresses));
	}

	private static void TwoPresses()
	{
		// Unity writes the file in the working folder.
		HashSet<string> before = new HashSet<string>(Directory.GetFiles(".", "SS_*.png"));
		List<Exception> errors = Player.Run(40, "2 key Return\n3 key KeypadEnter", TargetPlatform.DESKTOP_NO_STEAM, 0.1f, TextWriter.Null);
		List<string> shots = Directory.GetFiles(".", "SS_*.png").Where(f => !before.Contains(f)).ToList();
		shots.ForEach(File.Delete);
		Assert.Empty(errors);
		Assert.Equal(2, shots.Count);
	}
}
