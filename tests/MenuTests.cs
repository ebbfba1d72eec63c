/*
 * Each fact starts a fresh game process through Isolated.Run, whose private body plays a timed
 * script with Run and then checks the printed run and the game's singletons. Survival takes two
 * runs on one data folder: the first checks the mode is locked, marks the last tutorial map won
 * and writes the save, and the second starts on that save to find the mode open and the sound and
 * music levels the first run's clicks chose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// Runs of the main menu from the start.
public class MenuTests
{
	[Fact]
	public void StartGoesToTheWorldMap()
	{
		Isolated.Run(typeof(MenuTests), nameof(Start));
	}

	private static void Start()
	{
		string run = Run("0 wait GameModeState\n1 click 240 176     # CAMPAIGN\n1.1 wait WorldMapState\n0.1 quit");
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
		string run = Run("0 wait GameModeState\n1 key Escape\n1.5 screen\n2 key Escape\n2.5 screen\n3 key Escape\n3.5 click 240 193\n4 screen\n4.5 key Escape\n5 click 240 159");
		// Splitting at each printed screen leaves the text before the first at index 0, so indices
		// 1 to 3 are the screens printed at 1.5, 2.5 and 4 s.
		string[] screens = Regex.Split(run, "screen: ");
		Assert.Contains("\"EXIT GAME?\"", screens[1]);
		Assert.DoesNotContain("EXIT GAME?", screens[2]);   // a second back closes it on a desktop
		Assert.DoesNotContain("EXIT GAME?", screens[3]);   // CANCEL
		Assert.Matches("\\] quit", run);    // EXIT
	}

	[Fact]
	public void SurvivalOpensOnceTheLastTutorialMapIsWonAndSoundChoicesStay()
	{
		string dataDir = Isolated.NewDataDir();
		Isolated.Run(typeof(MenuTests), nameof(LockedSurvival), dataDir);
		Isolated.Run(typeof(MenuTests), nameof(OpenSurvival), dataDir);
	}

	private static void LockedSurvival()
	{
		string run = Run("0 wait GameModeState\n1 click 240 221     # SURVIVAL\n1.5 click 463 15\n2 click 463 15\n2.5 click 433 15\n2.9 screen\n3 quit");
		Assert.Contains("\"MUST\\nSECURE\\nSERVER 6\"", run);
		Assert.DoesNotContain("ResearchState", run);
		// The last tutorial map won, as a played game would save it.
		Game.PlayerStats.Instance.getMapStats(Game.MapId.LAST_TUTORIAL_MAP).setHasWon(true);
		Game.PlayerStats.Instance.save();
		// The update writes what save handed to SaveMgr, and it must come before this process
		// ends, or the second run starts without the win.
		GameUtil.SaveMgr.Instance.update(0f);
	}

	private static void OpenSurvival()
	{
		string run = Run("0 wait GameModeState\n0.9 screen\n1 click 240 221     # SURVIVAL\n1.1 wait ResearchState\n0.1 quit");
		Assert.DoesNotContain("SECURE\\nSERVER 6", run);
		Assert.Contains("state MenuState > GameModeState > ResearchState", run);
		Assert.Equal(Game.SoundLevel.LOW, Game.PlayerStats.Instance.getSoundLevel());
		Assert.Equal(Game.SoundLevel.MUTED, Game.PlayerStats.Instance.getMusicLevel());
		// LOW's multiplier is 0.33; MUTED gives 0.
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

	private static string Run(string script)
	{
		// 1200 frames of 0.05 s give each script 60 s of game time.
		return Isolated.Play(1200, script, TargetPlatform.DESKTOP_NO_STEAM, 0.05f);
	}
}
