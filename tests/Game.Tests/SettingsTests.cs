// Job 16: settings, sound and language, through the settings panel of the home screen.
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	static void click(Transform panel, string path)
	{
		UICamera.Notify(panel.Find(path).gameObject, "OnClick", null);
	}

	[Fact]
	public void MusicOffStopsTheMusicAndAChosenLanguageRestartsTheGameInIt()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			AudioSource music = SceneSystem.WORLD.GetComponents<AudioSource>()[0];
			Assert.True(music.isPlaying);

			// What the side menu's settings button calls.
			UISettingsSystem settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			settings.open();
			Engine.RunFrame();
			click(settings.transform, "GameObject (settings)/Button (music)");
			Engine.RunFrame();
			Assert.False(music.isPlaying);
			Assert.True(settings.transform.Find("GameObject (settings)/Button (music)/Label (buttonLabelOff)/Sprite (panel)").gameObject.activeSelf);
			Assert.Equal("English", settings.transform.FindChild<UILabel>("GameObject (settings)/Button (language)/Label (languageName)").text);

			click(settings.transform, "GameObject (settings)/Button (language)");
			click(settings.transform, "GameObject (language)/GameObject (grid)/Japanese");
			// The confirm dialog's yes button.
			UISystem.instance.GetComponentInChildren<UICommonConfirm>().onYes();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));

			Assert.Equal("jp", Localizable.SELECTED_LANGUAGE);
			settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			settings.open();
			Engine.RunFrame();
			Assert.Equal("日本語", settings.transform.FindChild<UILabel>("GameObject (settings)/Button (language)/Label (languageName)").text);
			Assert.False(music.isPlaying);
		}
	}

	[Fact]
	public void TheHomeHeaderAndTheProfileShowThePlayersData()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			Transform header = UISystem.instance.panelPlayerInfo.transform;
			Assert.Equal(BootScene.PlayerName, header.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", header.FindChild<UILabel>("Label (playerLevel)").text);

			// A list row as the alliance members list makes it for the player's own entry.
			GameObject row = new GameObject("row");
			row.AddComponent<UIPanel>();
			UIPlayerSubMenuButton button = row.AddComponent<UIPlayerSubMenuButton>();
			button.targetPlayerID = SceneSystem.DATA.dataList[1][0]["_id"].Value;
			button.buttonList = new string[] {"Profile"};
			button.click();
			UICamera.Notify(UISystem.instance.transform.Find("Panel (playerSubMenu)/Profile").gameObject, "OnClick", null);

			Transform view = SceneSystem.UI.GetComponentInChildren<Profile>().transform.Find("GameObject (view)");
			Assert.True(view.gameObject.activeSelf);
			Assert.Equal(BootScene.PlayerName, view.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", view.FindChild<UILabel>("Label (level)").text);
			Assert.Equal("30 EXP to next level", view.FindChild<UILabel>("Label (exp)").text);
			// No alliance and no alliance hall: no alliance button. The first drone to unlock leads the grid.
			Assert.False(view.Find("Button (alliance)").gameObject.activeSelf);
			Assert.NotNull(view.Find("GameObject (grid)/1itemDrone00"));
		}
	}
}
