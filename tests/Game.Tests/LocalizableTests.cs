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
}
