using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Runs of the main menu from the start; the menu is up well before 10 s at 0.05 s frames.
public class MenuTests
{
	private const string DATA_DIR = "MenuTests.DataDir";

	[Fact]
	public void StartGoesToTheWorldMap()
	{
		Isolated.Run(typeof(MenuTests), nameof(Start));
	}

	private static void Start()
	{
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		string run = Run(240, "10 click 240 176     # CAMPAIGN");
		Assert.Contains("state WorldMapState", run);
		Assert.Same(Game.WorldMapState.Instance, Glitch.Engine.Instance.getState());
	}

	[Fact]
	public void BackOpensTheExitPromptWhoseChoicesCloseItOrQuit()
	{
		Isolated.Run(typeof(MenuTests), nameof(Exit));
	}

	private static void Exit()
	{
		UnityEngine.Application.DataDir = Isolated.NewDataDir();
		string run = Run(400, "10 key Escape\n10.5 screen\n11 key Escape\n11.5 screen\n12 key Escape\n12.5 click 240 193\n13 screen\n13.5 key Escape\n14 click 240 159");
		string[] screens = Regex.Split(run, "screen: ");
		Assert.Contains("\"EXIT GAME?\"", screens[1]);
		Assert.DoesNotContain("EXIT GAME?", screens[2]);   // a second back closes it on a desktop
		Assert.DoesNotContain("EXIT GAME?", screens[3]);   // CANCEL
		Assert.Matches("\\[ *14\\.0[0-9]*\\] quit", run);    // EXIT
	}

	[Fact]
	public void SurvivalOpensOnceTheLastTutorialMapIsWonAndSoundChoicesStay()
	{
		AppContext.SetData(DATA_DIR, Isolated.NewDataDir());
		Isolated.Run(typeof(MenuTests), nameof(LockedSurvival));
		Isolated.Run(typeof(MenuTests), nameof(OpenSurvival));
	}

	private static void LockedSurvival()
	{
		UnityEngine.Application.DataDir = (string)AppContext.GetData(DATA_DIR);
		string run = Run(240, "10 click 240 221     # SURVIVAL\n10.5 click 463 15\n11 click 463 15\n11.5 click 433 15\n11.9 screen");
		Assert.Contains("\"MUST\\nSECURE\\nSERVER 6\"", run);
		Assert.DoesNotContain("ResearchState", run);
		// The last tutorial map won, as a played game would save it.
		Game.PlayerStats.Instance.getMapStats(Game.MapId.LAST_TUTORIAL_MAP).setHasWon(true);
		Game.PlayerStats.Instance.save();
		GameUtil.SaveMgr.Instance.update(0f);
	}

	private static void OpenSurvival()
	{
		UnityEngine.Application.DataDir = (string)AppContext.GetData(DATA_DIR);
		string run = Run(240, "9.9 screen\n10 click 240 221     # SURVIVAL");
		Assert.DoesNotContain("SECURE\\nSERVER 6", run);
		Assert.Contains("state MenuState > GameModeState > ResearchState", run);
		Assert.Equal(Game.SoundLevel.LOW, Game.PlayerStats.Instance.getSoundLevel());
		Assert.Equal(Game.SoundLevel.MUTED, Game.PlayerStats.Instance.getMusicLevel());
		Assert.Equal(0.33f, Sound.SoundMgr.Instance.getSfxVolume());
		Assert.Equal(0f, Sound.SoundMgr.Instance.getMusicVolume());
	}

	[Fact]
	public void TitleLettersKeepTheirRoundedCornersInsideTheLetter()
	{
		Isolated.Run(typeof(MenuTests), nameof(TitleLetters));
	}

	private static void TitleLetters()
	{
		foreach (Game.TowerShapeVectorType letter in new[] { Game.TowerShapeVectorType.D_SHAPE, Game.TowerShapeVectorType.S_SHAPE })
		{
			foreach (UnityEngine.Vector2 p in letter.getPoints(1f))
			{
				Assert.InRange(p.x, -10.2f, 10.2f);
				Assert.InRange(p.y, -25.3f, 25.3f);
			}
		}
	}

	private static string Run(int frames, string script)
	{
		StringWriter output = new StringWriter();
		List<Exception> errors = Player.Run(frames, script, TargetPlatform.DESKTOP_NO_STEAM, 0.05f, output);
		string run = output.ToString();
		Assert.True(errors.Count == 0, run);
		return run;
	}
}
