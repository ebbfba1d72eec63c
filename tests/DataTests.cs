/*
 * Checks that each shipped map file loads into usable data. After a short play that waits for
 * GameModeState and then quits, it reads every .txt under Assets/Resources/Maps and expects
 * exactly ten. Each map must have waves, one base, at least one spawn position, and positive
 * worker, tower, column and row counts. Every map but Survival must also have rising trophy
 * scores, the third no higher than the approximate maximum.
 */
using System.IO;
using Game;
using Xunit;

public class DataTests
{
	[Fact]
	public void EveryShippedMapLoadsWithWavesAndSettings()
	{
		Isolated.Run(typeof(DataTests), nameof(LoadMaps));
	}

	private static void LoadMaps()
	{
		Isolated.Play(1000, "0 wait GameModeState\n0.1 quit", TargetPlatform.DESKTOP_NO_STEAM, 0.1f);
		string[] files = Directory.GetFiles(Path.Combine(UnityEngine.Application.dataPath, "Resources", "Maps"), "*.txt");
		Assert.Equal(10, files.Length);
		foreach (string file in files)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			MapData map = new MapData(name);
			Assert.True(map.waveInfos_.Count > 0, name);
			Assert.Single(map.mapObjDatas_[MapObjectType.BASE.val_]);
			Assert.NotEmpty(map.mapObjDatas_[MapObjectType.SPAWNING_POSITION.val_]);
			Assert.True(map.startWorkers_ > 0 && map.numbTowers_ > 0 && map.columns_ > 0 && map.rows_ > 0, name);
			// Survival has no trophies: it runs until the base falls.
			Assert.True(name == "Survival" || 0 < map.getFirstTrophyScore() && map.getFirstTrophyScore() < map.getSecondTrophyScore()
			            && map.getSecondTrophyScore() < map.getThirdTrophyScore()
			            && map.getThirdTrophyScore() <= map.getApproxMaxScore(), name);
		}
	}
}
