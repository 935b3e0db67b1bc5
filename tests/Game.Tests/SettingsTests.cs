// Settings, sound and language, through the settings panel of the home screen.
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	/// <summary>
	/// Finds the child at the slash-separated path under panel and sends it OnClick through
	/// UICamera, as a tap would; a wrong path makes Find return null and the test fails there.
	/// </summary>
	static void click(Transform panel, string path)
	{
		UICamera.Notify(panel.Find(path).gameObject, "OnClick", null);
	}

	[Fact]
	public void MusicOffStopsTheMusicAndAChosenLanguageRestartsTheGameInIt()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			// The first AudioSource on the world object is the one checked as music; it must be
			// playing first, so the later false check shows the toggle's effect.
			AudioSource music = SceneSystem.WORLD.GetComponents<AudioSource>()[0];
			Assert.True(music.isPlaying);

			UISettingsSystem settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			click(UISystem.instance.transform, "Panel (sideMenu)/Button (settings)");
			// A frame runs between opening the panel and clicking inside it, so the panel has
			// settled before its buttons are used.
			Engine.RunFrame();
			click(settings.transform, "GameObject (settings)/Button (music)");
			Engine.RunFrame();
			Assert.False(music.isPlaying);
			// The off label's panel sprite being active is the music button's visible off state.
			Assert.True(settings.transform.Find("GameObject (settings)/Button (music)/Label (buttonLabelOff)/Sprite (panel)").gameObject.activeSelf);
			Assert.Equal("English", settings.transform.FindChild<UILabel>("GameObject (settings)/Button (language)/Label (languageName)").text);

			// The news tab lists the server's news, unread ones marked new; an item opens its page and is read.
			click(settings.transform, "Button (tabNews)");
			Assert.Equal("Welcome", settings.transform.FindChild<UILabel>("GameObject (news)/0/Label (buttonTitle)").text);
			Assert.True(settings.transform.Find("GameObject (news)/0/Sprite (new)").gameObject.activeSelf);
			click(settings.transform, "GameObject (news)/0");
			Assert.Equal("Welcome, commander.", settings.transform.FindChild<UILabel>("GameObject (newsDetails)/GameObject (container)/GameObject (scrollView)/Label (content)").text);
			click(settings.transform, "Button (tabSettings)");
			// Leaving the news tab and coming back, with a frame run, redraws the list, so the
			// item opened above must now lack its new marker.
			click(settings.transform, "Button (tabNews)");
			Engine.RunFrame();
			Assert.False(settings.transform.Find("GameObject (news)/0/Sprite (new)").gameObject.activeSelf);
			click(settings.transform, "Button (tabSettings)");

			// The credits name the libraries; the back button returns to the settings.
			click(settings.transform, "GameObject (settings)/Button (credit)");
			Assert.True(settings.creditPanel.activeSelf);
			Assert.Contains("NGUI", settings.transform.FindChild<UILabel>("GameObject (credit)/GameObject (container)/GameObject (scrollView)/Label (content)").text);
			// A frame runs while the credits show before the back button is clicked.
			Engine.RunFrame();
			click(settings.transform, "Button (backSettings)");
			Assert.True(settings.settingsPanel.activeSelf && !settings.creditPanel.activeSelf);

			click(settings.transform, "GameObject (settings)/Button (language)");
			click(settings.transform, "GameObject (language)/GameObject (grid)/Japanese");
			click(UISystem.instance.GetComponentInChildren<UICommonConfirm>().transform, "GameObject (buttons)/Button (yes)");
			// Confirming the language restarts the game; the wait succeeds once the boot scene is
			// rested again, within a limit of 6000.
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));

			Assert.Equal("jp", Localizable.SELECTED_LANGUAGE);
			// The settings component is fetched again after the restart instead of the reference
			// taken before it.
			settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			click(UISystem.instance.transform, "Panel (sideMenu)/Button (settings)");
			Engine.RunFrame();
			Assert.Equal("日本語", settings.transform.FindChild<UILabel>("GameObject (settings)/Button (language)/Label (languageName)").text);
			// The earlier music-off choice still holds after the restart: the same source stays
			// silent.
			Assert.False(music.isPlaying);
		}
	}

	[Fact]
	public void TheHomeHeaderAndTheProfileShowThePlayersData()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			Transform header = UISystem.instance.panelPlayerInfo.transform;
			Assert.Equal(BootScene.PlayerName, header.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", header.FindChild<UILabel>("Label (playerLevel)").text);

			// The header opens the player's own profile.
			UICamera.Notify(header.gameObject, "OnClick", null);

			// The profile is found under the UI scene, and its view child must be active for the
			// header click to count as opening it.
			Transform view = SceneSystem.UI.GetComponentInChildren<Profile>().transform.Find("GameObject (view)");
			Assert.True(view.gameObject.activeSelf);
			Assert.Equal(BootScene.PlayerName, view.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", view.FindChild<UILabel>("Label (level)").text);
			Assert.Equal("30 EXP to next level", view.FindChild<UILabel>("Label (exp)").text);
			// No alliance and no alliance hall: no alliance button. The first drone to unlock leads the grid.
			Assert.False(view.Find("Button (alliance)").gameObject.activeSelf);
			// Only the grid's first item is checked, by its name 1itemDrone00.
			Assert.NotNull(view.Find("GameObject (grid)/1itemDrone00"));
		}
	}
}
