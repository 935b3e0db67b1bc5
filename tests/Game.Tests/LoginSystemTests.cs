/*
 * Drives LoginSystem's reply callbacks directly with hand-built dictionaries on the small boot
 * scene that start() builds, then checks the scene it moves to, the panels it adds under the UI
 * root, the stored player id and the socket's URL. GameTest's constructor and Dispose reset the
 * engine and the statics around each test, so every test starts from its own start().
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LoginSystemTests : GameTest
{
	/// <summary>
	/// The sign-in objects of the boot scene; in a debug mode Awake skips the version request.
	/// </summary>
	static LoginSystem start()
	{
		// StartLocalizable calls Engine.Reset, so it comes before the other objects are made.
		StartLocalizable();
		SceneSystem.UI = new GameObject("UI");
		new GameObject("Panel (uiElements)").AddComponent<UISystem>().transform.parent = SceneSystem.UI.transform;
		NewData();
		new GameObject("GameObject (webSocket)").AddComponent<WebSocketSystem>();
		return new GameObject("GameObject (login)").AddComponent<LoginSystem>();
	}

	static Transform panel(string name)
	{
		return SceneSystem.UI.transform.FindChild(name);
	}

	static Dictionary<string, object> reply(string key, object value)
	{
		return new Dictionary<string, object> { { key, value } };
	}

	/// <summary>
	/// A maintenance reply nests its code and message under "maint"; the message defaults to empty.
	/// </summary>
	static Dictionary<string, object> maint(long code, string msg = "")
	{
		return reply("maint", new Dictionary<string, object> { { "code", code }, { "msg", msg } });
	}

	[Fact]
	public void VersionReplyAllowsLoginOnlyWhenValid()
	{
		LoginSystem login = start();

		SceneSystem.SCENE = SceneSystem.SCENE_VERSION_CHECK;
		// Only a "valid" reply moves the scene on from the version check.
		login.checkVersionCallback(reply("valid", 1L));
		Assert.Equal(SceneSystem.SCENE_LOAD_ASSETS, SceneSystem.SCENE);

		SceneSystem.SCENE = SceneSystem.SCENE_VERSION_CHECK;
		// A reply with an unknown key and an error reply each add one error panel and leave the
		// scene as it was: two panels in all.
		login.checkVersionCallback(reply("unknown", 1L));
		login.checkVersionCallback(reply("error", 3L));
		Assert.Equal(SceneSystem.SCENE_VERSION_CHECK, SceneSystem.SCENE);
		Assert.Equal(2, errorPanels());
	}

	/// <summary>
	/// Counts only direct children of the UI root with that name.
	/// </summary>
	static int errorPanels()
	{
		int count = 0;
		foreach (Transform child in SceneSystem.UI.transform) {
			count += child.name == "Panel (error)" ? 1 : 0;
		}
		return count;
	}

	[Fact]
	public void LoginReplyStopsOnErrorsButGoesOnBeforeMaintenance()
	{
		LoginSystem login = start();

		// A create error of 26 shows its text in the UI panel's label instead of an error panel.
		login.createPlayerCallback(reply("error", 26L));
		Assert.Equal(Localizable.parse("MSG_NGWORD_IN_NAME"), UISystem.instance.GetComponentInChildren<UILabel>().text);
		Assert.Equal(0, errorPanels());
		Assert.Equal(string.Empty, LoginSystem._id);

		login.authCallback(reply("error", 4L));
		// A "maint" reply with no code counts as an error, just as error 4 does.
		login.authCallback(reply("maint", new Dictionary<string, object>()));
		Assert.Equal(2, errorPanels());
		Assert.Equal(string.Empty, WebSocketSystem.instance.getURL());

		// Pre-maintenance does not stop the login: the socket gets the reply's "ws" URL, and no
		// maintenance panel appears.
		Dictionary<string, object> soon = maint(LoginSystem.STATUS_PRE_MAINTENANCE);
		soon["ws"] = "ws://127.0.0.1:9/socket";
		login.authCallback(soon);
		Assert.Equal("ws://127.0.0.1:9/socket", WebSocketSystem.instance.getURL());
		Assert.Null(panel("Panel (maintenance)"));
	}

	[Fact]
	public void MaintenanceAndUpdateRepliesShowTheirPanels()
	{
		LoginSystem login = start();

		login.authCallback(maint(LoginSystem.STATUS_UNDER_MAINTENANCE, "Back at 10:00"));
		Transform maintenance = panel("Panel (maintenance)");
		Assert.Equal("Back at 10:00", maintenance.FindChild("Panel (speechBubble)/Label (speech)").GetComponent<UILabel>().text);
		Assert.Equal(Localizable.parse("MSG_UNDER_MAINTENANCE_TITLE"), maintenance.FindChild("Label (title)").GetComponent<UILabel>().text);
		// DestroyImmediate removes the first panel at once, so the next panel() lookup finds the
		// second one.
		Object.DestroyImmediate(maintenance.gameObject);
		login.authCallback(maint(LoginSystem.STATUS_SERVER_STOPPED));
		Assert.Equal(Localizable.parse("MSG_UNDER_MAINTENANCE"), panel("Panel (maintenance)").FindChild("Panel (speechBubble)/Label (speech)").GetComponent<UILabel>().text);
		Assert.Equal(string.Empty, WebSocketSystem.instance.getURL());

		SceneSystem.SCENE = SceneSystem.SCENE_VERSION_CHECK;
		login.checkVersionCallback(reply("update", "market://details?id=game"));
		Assert.Equal(SceneSystem.SCENE_VERSION_CHECK, SceneSystem.SCENE);
		Transform update = panel("Panel (updateWarning)");
		Assert.Equal(Localizable.parse("MSG_NEW_VERSION"), update.FindChild("Panel (speechBubble)/Label (speech)").GetComponent<UILabel>().text);
		Assert.NotNull(update.FindChild("Button (openStore)"));
	}
}
