// With Steam integrated, saves go to the cloud and are read back from it on the next start, and an
// unlocked achievement stays unlocked.
using System.IO;
using GameUtil;
using Util;
using Xunit;

public class PlatformTests
{
	[Fact]
	public void SteamKeepsTheSaveInTheCloudAndTheAchievementUnlocked()
	{
		string dir = Isolated.NewDataDir();
		Isolated.Run(typeof(PlatformTests), nameof(SaveAndUnlock), dir);
		Isolated.Run(typeof(PlatformTests), nameof(NextStart), dir);
	}

	private static void SaveAndUnlock()
	{
		SteamWrapper steam = SteamWrapper.Instance;
		bool[] told = null;
		steam.init(true);
		steam.addAchievementStatsListener((received, triggered) => told = new[] { received, triggered });
		Assert.False(steam.hasAchievementStats());
		steam.update(0);
		Assert.True(steam.hasAchievementStats());
		Assert.Equal(new[] { true, true }, told);

		SaveMgr.Instance.init(SaveTarget.GLOBAL_VARS, true);
		SaveMgr.Instance.setSaveTarget(SaveTarget.LOCAL_SAVE_01);
		SaveMgr.Instance.setInt("Minerals", 120);
		JsonNode progress = Json.Create();
		progress["C"].AsBool = true;
		SaveMgr.Instance.setEncryptedJson("ACHIEVEMENT_ACH_FIRST_WIN", progress);
		SaveMgr.Instance.setString("Name", "Player \"1\"", true);
		SaveMgr.Instance.update(0);
		Assert.True(steam.cloudFileExists(SaveTarget.LOCAL_SAVE_01.getPath()));
		Assert.False(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, SaveTarget.LOCAL_SAVE_01.getPath())));
		steam.setAchievementUnlocked("ACH_FIRST_WIN");
	}

	private static void NextStart()
	{
		// In the game's order: the saves are loaded before Steam is started.
		SaveMgr.Instance.init(SaveTarget.GLOBAL_VARS, true);
		SaveMgr.Instance.setSaveTarget(SaveTarget.LOCAL_SAVE_01);
		Assert.Equal(120, SaveMgr.Instance.getInt("Minerals", 0));
		Assert.True(SaveMgr.Instance.getEncryptedJson("ACHIEVEMENT_ACH_FIRST_WIN")["C"].AsBool);
		Assert.Equal("Player \"1\"", SaveMgr.Instance.getString("Name", null, true));

		SteamWrapper steam = SteamWrapper.Instance;
		steam.init(true);
		steam.update(0);
		Assert.True(steam.isAchievementUnlocked("ACH_FIRST_WIN"));
		Assert.False(steam.isAchievementUnlocked("ACH_KILL_20"));
		// The menu's Steam reset locks it again.
		steam.resetAllStats(true);
		Assert.False(steam.isAchievementUnlocked("ACH_FIRST_WIN"));
	}
}
