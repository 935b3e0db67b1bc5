using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class LocalizableTests : GameTest
{
	const string TEXTS = "key\ten\tjp\nTEST_GREETING\tHello\\nthere\tこんにちは\n";

	[Fact]
	public void ParseGivesTheSelectedLanguageAndMarksMissingKeysOutsideProduction()
	{
		StartLocalizable();
		Localizable.addLocalizeText(TEXTS);

		Assert.Equal("Hello\nthere", Localizable.parse("TEST_GREETING"));
		// A cell past the header's, such as a trailing tab's, is left out.
		Localizable.addLocalizeText("key\ten\nTEST_FAREWELL\tBye\t\n");
		Assert.Equal("Bye", Localizable.parse("TEST_FAREWELL"));
		LocalSaveData.settingsLocalize = SystemLanguage.Japanese.ToString();
		Localizable.changeLanguage();
		Assert.Equal("こんにちは", Localizable.parse("TEST_GREETING"));
		// A language without a column of its own reads English.
		LocalSaveData.settingsLocalize = SystemLanguage.Russian.ToString();
		Localizable.changeLanguage();
		Assert.Equal("Hello\nthere", Localizable.parse("TEST_GREETING"));

		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_DEVELOPMENT;
		Assert.Equal("UNDEFINED:TEST_NO_SUCH_KEY", Localizable.parse("TEST_NO_SUCH_KEY"));
		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_STAGING;
		Assert.Equal("UNDEFINED:TEST_NO_SUCH_KEY", Localizable.parse("TEST_NO_SUCH_KEY"));
		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_PRODUCTION;
		Assert.Equal("TEST_NO_SUCH_KEY", Localizable.parse("TEST_NO_SUCH_KEY"));
	}

	[Fact]
	public void AddKeepsDefinedKeysOverwriteReplacesThemAndNothingParsesAfterDestroy()
	{
		Localizable localizable = StartLocalizable();
		Localizable.addLocalizeText(TEXTS);

		Localizable.addLocalizeText("key\ten\nTEST_GREETING\tChanged\nTEST_FAREWELL\tBye\n");
		Assert.Equal("Hello\nthere", Localizable.parse("TEST_GREETING"));
		Assert.Equal("Bye", Localizable.parse("TEST_FAREWELL"));

		Localizable.overwriteLocalizeText("key\ten\nTEST_GREETING\tChanged\n");
		Assert.Equal("Changed", Localizable.parse("TEST_GREETING"));

		Object.Destroy(localizable.gameObject);
		Engine.RunFrame();
		Assert.Equal(string.Empty, Localizable.parse("TEST_GREETING"));
	}

	static string Here([CallerFilePath] string path = "")
	{
		return path;
	}

	// The keys the code reads: the key-like literals of src/*.cs (Localizable.parse("..."), Localizable's constants, keys
	// kept in fields and tables) and of the master data (titan and area names), the NPC names the map shows, and the
	// descriptions' UILocalizable keys. Keys built at run time are listed in the README.
	[Fact]
	public void EveryTextKeyTheCodeReadsHasItsText()
	{
		string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Here()), "..", ".."));
		string data = Path.Combine(root, "stubs", "GameServer", "Data");
		Regex key = new Regex(@"""([A-Z][A-Z0-9]*(?:_[A-Z0-9]+)+)""|parse\s*\(\s*""([^""]+)""\s*\)|""variable"":\s*""([^""]+)""");
		HashSet<string> keys = new HashSet<string>();
		foreach (string file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs").Concat(Directory.GetFiles(data, "*.json"))
			.Concat(Directory.GetFiles(Path.Combine(root, "src", "Resources", "Prefabs"), "*.prefab.json", SearchOption.AllDirectories))) {
			string text = Regex.Replace(File.ReadAllText(file), @"^\s*//.*$", string.Empty, RegexOptions.Multiline);
			foreach (Match m in key.Matches(text)) keys.Add(m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value);
		}
		foreach (JSONNode npc in JSON.Parse(File.ReadAllText(Path.Combine(data, "Npcs.json"))).AsArray) keys.Add(npc["name"].Value);
		// Literals of that form that are no text: stored-value names, animation states, review triggers, a button name.
		keys.ExceptWith(new[] { "PHASE_RESUME", "PURCHASE_RECEIPT_BACKUP", "RED_NONE", "BATTLE_WIN", "STAR_COMMAND_LEVELUP", "UNLOCK_NEW_SHIP", "VIEW_ALLIANCE" });

		StartLocalizable();
		Localizable.overwriteLocalizeText(JSON.Parse(File.ReadAllText(Path.Combine(data, "AssetBundles", "data", "localize_dl.unity3d")))["Assets/AssetBundles/Data/Localize_DL.txt"].Value);
		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_DEVELOPMENT;
		List<string> missing = keys.Where(k => Localizable.parse(k) == "UNDEFINED:" + k).OrderBy(k => k).ToList();
		Assert.True(missing.Count == 0, missing.Count + " keys have no text in src/Resources/other/text/Localize.txt: " + string.Join(" ", missing));

		// Every language's column holds a text.
		string[] rows = File.ReadAllLines(Path.Combine(root, "src", "Resources", "other", "text", "Localize.txt"));
		int columns = rows[0].Split('\t').Length;
		List<string> blank = rows.Skip(1).Select(row => row.Split('\t')).Where(cells => cells.Length < columns || cells.Any(string.IsNullOrEmpty)).Select(cells => cells[0]).ToList();
		Assert.True(blank.Count == 0, blank.Count + " keys have an empty column in Localize.txt: " + string.Join(" ", blank));
	}
}
