// The rules the loading rests on: the JSON a LoadableData writes reads back as the same tree,
// CustomEnum numbering and lookup, an absent data file, an entry of no type, and vector and double digits.
using System.Linq;
using Game;
using Loading;
using Scene;
using Util;
using Xunit;

public class UtilTests
{
	[Fact]
	public void JsonThatALoadableDataWritesReadsBackTheSame()
	{
		// The achievements nest lists, subclassed objects, strings, enums, uints and bools; one name
		// gets the characters that must be escaped.
		string text = EditorUtilWrapper.LoadNecessaryTextAsset(typeof(GameUtil.AchievementMgr).GetDefaultJsonPath()).text
			.Replace("ACH_FIRST_WIN", "ACH \\\"FIRST\\\"\\n\\t\\u0001WIN\\\\");

		// Read as the background loader does: the first non-null item of each iterative step.
		JsonNode json = Json.IterativeParse(text).First(node => node != null);
		LoadableData data = LoadableData.IterativeFromJson(json, false).First(item => item != null);
		data.setLoadableTypeInfo(typeof(GameUtil.AchievementMgr));
		foreach (VoidType step in data.iterativeUpdateLoadables(true)) {}
		JsonNode written = data.toJson();
		string compact = written.ToString();
		Assert.Contains("ACH \\\"FIRST\\\"\\n\\t\\u0001WIN\\\\", compact);
		Assert.Contains("\"19\"", compact);

		Assert.Equal(compact, Json.Parse(compact).ToString());
		JsonNode reread = Json.Parse(written.ToMultiLineString());
		Assert.Equal(compact, reread.ToString());

		// And a LoadableData made from the text it wrote writes it again.
		LoadableData again = LoadableData.FromJson(reread, false);
		again.setLoadableTypeInfo(typeof(GameUtil.AchievementMgr));
		again.updateLoadables(true);
		Assert.Equal(compact, again.toJson().ToString());

		// An absent data file gives empty text, which reads as an empty object.
		JsonNode absent = Json.Parse(EditorUtilWrapper.LoadNecessaryTextAsset("Assets/Resources/Data/AbsentJson.txt").text);
		Assert.Equal(0, absent.Count);
		Assert.Equal("{}", absent.ToString());
	}

	[Fact]
	public void AnEntryOfNoTypeIsPassedOverAndVectorsAndDoublesKeepEveryDigit()
	{
		// An entry with no type reads as null; the merge with the defaults passes over it.
		string text = EditorUtilWrapper.LoadNecessaryTextAsset(typeof(GameUtil.AchievementMgr).GetDefaultJsonPath()).text;
		LoadableData data = LoadableData.FromJson(Json.Parse(text.Replace("{\"L\":[", "{\"L\":[{},")), false);
		data.setLoadableTypeInfo(typeof(GameUtil.AchievementMgr));
		data.updateLoadables(true);
		Assert.Contains("ACH_FIRST_WIN", data.toJson().ToString());

		UnityEngine.Vector2 vector = new UnityEngine.Vector2(0.25f, -1e-7f);
		Loadable read = Loadable.FromJson(LoadableVector2.CreateInstance("P", vector, null).toJson(), false);
		Assert.Equal(vector, (UnityEngine.Vector2)read.getValue());

		// A double setting drawn in the editor and not edited keeps its digits.
		LoadableDouble setting = LoadableDouble.CreateInstance("D", 0.1, null);
		setting.OnGUI();
		Assert.Equal(0.1, (double)setting.getValue());
	}

	[Fact]
	public void CustomEnumsAreNumberedInDeclarationOrder()
	{
		Isolated.Run(typeof(UtilTests), nameof(EnumsFirstUsedThroughTheBase));
	}

	private static void EnumsFirstUsedThroughTheBase()
	{
		// Each type is first used through CustomEnum's statics, before any field of its own is read.
		GameEventType parsed = CustomEnum<GameEventType>.Parse("WaveEnd");
		Assert.Same(GameEventType.WAVE_END, parsed);
		Assert.Null(CustomEnum<GameEventType>.Parse("NoSuchEvent"));

		// ZGroup declares no SIZE; its aliases take no number of their own.
		int groups = (int)ZGroup.SIZE;
		Assert.Equal(ZGroup.DEBUG.val_ + 1, groups);
		Assert.Equal(ZGroup.DEFAULT.val_ + 1, ZGroup.RANGE_OVERLAYS.val_);
		Assert.Same(ZGroup.GRID, CustomEnum<ZGroup>.Typecast(1));

		// SoundLevel declares its own SIZE last, and links its cycle through Typecast meanwhile.
		Assert.Equal(new[] { "Muted", "Low", "Mid", "High" }, SoundLevel.GetNames());
		Assert.Same(SoundLevel.SIZE, CustomEnum<SoundLevel>.SIZE);
		Assert.Equal(4, (int)SoundLevel.SIZE);
		Assert.Same(SoundLevel.LOW, SoundLevel.MUTED.getNextLevel());
		Assert.Same(SoundLevel.MUTED, SoundLevel.HIGH.getNextLevel());
	}
}
