// The alliance panel as the profile, the chat and the rankings open it, driven through its buttons; two players
// on one server, each start of the program signed in as one of them.
using System;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class AllianceTests : GameTest
{
	// A click on the object at path under root (on root itself with no path).
	internal static void click(Component root, string path = "")
	{
		UICamera.Notify((path == "" ? root.transform : root.transform.Find(path)).gameObject, "OnClick", null);
	}

	static string announcement()
	{
		Engine.RunFrame();
		return UISystem.instance.transform.Find("Label (announcement)").GetComponent<UILabel>().text;
	}

	static void run(Func<bool> done)
	{
		Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && done(), 600));
	}

	// The home side menu's alliance button.
	static UIAllianceSystem open(Func<UIAllianceSystem, GameObject> page)
	{
		click(UISystem.instance, "Panel (sideMenu)/Button (alliance)");
		UIAllianceSystem alliance = UnityEngine.Object.FindObjectOfType<UIAllianceSystem>();
		run(() => page(alliance).activeSelf);
		return alliance;
	}

	// The yes of the confirmation that the last click opened.
	static void confirm()
	{
		click(UnityEngine.Object.FindObjectOfType<UICommonConfirm>(), "GameObject (buttons)/Button (yes)");
	}

	/// <summary>
	/// Opens the alliance panel at home and creates an alliance of the given name from its settings page, with what
	/// choose picks there.
	/// </summary>
	internal static UIAllianceSystem createAlliance(string name, Action<UIAllianceSystem> choose = null)
	{
		UIAllianceSystem alliance = open(a => a.createJoinUI);
		click(alliance, "GameObject (createJoin)/Button (createAlliance)");
		Assert.True(alliance.settingsUI.activeSelf);
		if (choose != null) choose(alliance);
		alliance.settingsUI.GetComponent<UIAllianceSetting>().nameLabel.value = name;
		click(alliance, "GameObject (settings)/Button (createSettings)");
		run(() => alliance.inAllianceUI.activeSelf);
		return alliance;
	}

	static Transform memberRow(UIAllianceSystem alliance, string name)
	{
		return alliance.inAllianceUI.transform.Find("GameObject (list)/GameObject (scrollable)/GameObject (member)").Cast<Transform>()
			.First(row => row.Find("Label (name)").GetComponent<UILabel>().text == name);
	}

	// The leader's menu on a member's row.
	static void memberAction(string name, string action)
	{
		UIAllianceSystem alliance = open(a => a.inAllianceUI);
		click(memberRow(alliance, name), "Button (view)");
		click(UISystem.instance, "Panel (playerSubMenu)/" + action);
		run(() => alliance == null);
	}

	[Fact]
	public void PlayerPaysForANewAllianceWithAChosenSymbolAndSetsItUpOnALaterStart()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt;
			UIAllianceSystem alliance = createAlliance("Vanguard", a => {
				// A nameless alliance is refused with a message, and nothing is sent.
				click(a, "GameObject (settings)/Button (createSettings)");
				Assert.Equal(Localizable.parse("MSG_INPUT_ALLIANCE_NAME"), announcement());
				Assert.True(WebSocketSystem.isSentAll());
				Assert.Equal("-1", SceneSystem.DATA.dataList[1][0]["alliance"].Value);
				// The symbol opens its editor: a field and an emblem picked, then OK.
				click(a, "GameObject (settings)/Sprite (symbol)");
				UIAllianceSymbolEdit edit = a.GetComponentInChildren<UIAllianceSymbolEdit>();
				for (int i = 0; i < 10; i++) Engine.RunFrame();
				click(edit.fieldGrid.transform.GetChild(2));
				click(edit.emblemGrid.transform.GetChild(3));
				click(edit, "Button (ok)");
				Assert.False(edit.gameObject.activeSelf);
			});

			JSONNode player = SceneSystem.DATA.dataList[1][0];
			Assert.Equal(SceneSystem.DATA.dataList[8]["_id"].Value, player["alliance"].Value);
			Assert.Equal("2,3", SceneSystem.DATA.dataList[8]["emblem"].Value);
			Assert.Equal(resource1 - SceneSystem.DATA.dataList[6]["alliance"]["allianceCreateCost"].AsInt, player["resource1"].AsInt);
			Transform list = alliance.inAllianceUI.transform.Find("GameObject (list)/GameObject (scrollable)");
			Assert.Equal("1/50", list.Find("GameObject (header)/Label (allianceMembers)").GetComponent<UILabel>().text);
			Assert.Equal("◇" + UIAllianceSystem.getMemberTypeString(UIAllianceSystem.ALLIANCE_MEMBER_TYPE_LEADER), memberRow(alliance, BootScene.PlayerName).Find("Label (type)").GetComponent<UILabel>().text);
			Assert.True(alliance.settingsButton.activeSelf);

			// On a later start the panel opens on the own alliance; its settings show the stored symbol and save.
			server.Restart();
			alliance = open(a => a.inAllianceUI);
			Assert.Equal("Vanguard", alliance.inAllianceUI.transform.Find("GameObject (list)/GameObject (scrollable)/GameObject (header)/Label (allianceName)").GetComponent<UILabel>().text);
			click(alliance, "GameObject (inAlliance)/Button (settings)");
			UIAllianceSetting settings = alliance.settingsUI.GetComponent<UIAllianceSetting>();
			Assert.Equal(new[] { 2, 3 }, new[] { settings.symbol.fieldNo, settings.symbol.emblemNo });
			settings.descriptionLabel.value = "Friends welcome";
			// The play style's arrow goes round from beginner to casual.
			click(alliance, "GameObject (settings)/SlideBox (playStyle)/Button (next)");
			Assert.Equal(UIAllianceSystem.getPlayStyleString(UIAllianceSystem.ALLIANCE_PLAYSTYLE_CASUAL), settings.playStyleBox.label.text);
			click(alliance, "GameObject (settings)/Button (saveSettings)");
			run(() => alliance.inAllianceUI.activeSelf);
			Assert.Equal("Friends welcome", SceneSystem.DATA.dataList[8]["description"].Value);
			Assert.Equal(UIAllianceSystem.ALLIANCE_PLAYSTYLE_CASUAL, SceneSystem.DATA.dataList[8]["playStyle"].AsInt);
			Assert.Equal("2,3", SceneSystem.DATA.dataList[8]["emblem"].Value);
		}
	}

	[Fact]
	public void AnApplicantIsApprovedOnTheLeadersNextStartThenPromotedAndKickedOut()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			string[] leader = { LoginSystem._id, LoginSystem.hash };
			// The join method's arrow steps back from open to approval, which the alliance stores.
			createAlliance("Vanguard", a => click(a, "GameObject (settings)/SlideBox (joinMethod)/Button (prev)"));
			Assert.Equal(UIAllianceSystem.ALLIANCE_JOIN_REQUIRES_APPROVAL, SceneSystem.DATA.dataList[8]["joinType"].AsInt);

			// Another player finds the alliance and applies; the panel shows the alliance with the application.
			server.Restart("Applicant");
			UIAllianceSystem alliance = open(a => a.createJoinUI);
			click(alliance, "GameObject (createJoin)/Button (joinAlliance)");
			click(alliance, "GameObject (search)/Button (search)");
			Transform found = null;
			run(() => (found = alliance.searchAllianceTable.transform.Find("0000")) != null);
			Assert.Equal("Vanguard", found.Find("Label (name)").GetComponent<UILabel>().text);
			click(found, found.Cast<Transform>().First(t => t.name.StartsWith("VIEW")).name);
			run(() => alliance.joinButton.activeInHierarchy);
			click(alliance, "GameObject (inAlliance)/Button (join)");
			confirm();
			run(() => alliance.memberType == UIAllianceSystem.ALLIANCE_MEMBER_TYPE_WAITING && alliance.inAllianceUI.activeSelf);
			Assert.Equal("Vanguard", SceneSystem.DATA.dataList[8]["name"].Value);
			Assert.True(memberRow(alliance, "Applicant").Find("Sprite (frame)").gameObject.activeSelf);
			string applicant = SceneSystem.DATA.dataList[1][0]["_id"].Value;

			// The leader's next start: the own page lists the applicant, who is approved.
			server.SignIn(leader[0], leader[1]);
			alliance = open(a => a.inAllianceUI);
			click(memberRow(alliance, "Applicant"), "APPROVAL" + applicant);
			confirm();
			run(() => SceneSystem.DATA.dataList[8]["members"].Count == 2);
			click(alliance, "Button (closeAlliance)");
			run(() => alliance == null);

			memberAction("Applicant", "Promote to SubLeader");
			Assert.Equal(UIAllianceSystem.ALLIANCE_MEMBER_TYPE_SUBLEADER, SceneSystem.DATA.dataList[8]["members"][1]["rank"].AsInt);
			memberAction("Applicant", "Kick Out");
			Assert.Equal(1, SceneSystem.DATA.dataList[8]["members"].Count);
		}
	}

	[Fact]
	public void AMemberJoinsTheRecommendedAllianceAsksForAidAndSendsADispatch()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			string[] leader = { LoginSystem._id, LoginSystem.hash };
			click(createAlliance("Vanguard"), "Button (closeAlliance)");

			// A new player, past the lessons, is shown the open alliance at home on the next start and joins it; the chat
			// opens from its button.
			server.Restart("Ally");
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIRecommendAlliance>());
			server.Restart();
			UIRecommendAlliance recommended = UnityEngine.Object.FindObjectOfType<UIRecommendAlliance>();
			Assert.Equal("Vanguard", recommended.transform.Find("GameObject (alliance)/Label (allianceName)").GetComponent<UILabel>().text);
			click(recommended, "Button (join)");
			run(() => UIAllianceSystem.checkIsInAlliance());
			UIChat chat = UISystem.instance.panelChat.GetComponent<UIChat>();
			click(UISystem.instance.buttonOpenChat.transform);
			Assert.True(chat.gameObject.activeSelf);
			click(chat, "Button (closeChat)");

			// What the alliance hall's sub menu calls; the request panel's send button.
			UISosRequest sos = UISystem.instance.GetComponentInChildren<UISosRequest>(true);
			sos.open();
			sos.inputHelp.value = "Send ships";
			click(sos, "Button (sosRequest)");
			run(() => SceneSystem.DATA.chatSystem.getChatDataList().Count() == 2);
			sos.open();
			Assert.Equal(Localizable.parse("MSG_WAIT_BEFORE_NEXT_REQUEST"), announcement());
			Assert.False(sos.gameObject.activeSelf);

			// The dispatch, from the alliance panel: the small plan, confirmed, is paid and under way.
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt;
			UIAllianceSystem alliance = open(a => a.inAllianceUI);
			click(alliance, "GameObject (inAlliance)/Button (dispatch)");
			Engine.RunFrame();
			click(alliance, "GameObject (dispatch)/GameObject (plans)/ListObject_1");
			click(GameObject.Find("Panel (confirmation)").transform, "Button (yes)");
			run(() => SceneSystem.DATA.dataList[1][0]["dispatch"] != null);
			Assert.Equal(resource1 - SceneSystem.DATA.dataList[6]["dispatch"]["data"][0][0][0].AsInt, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			Assert.False(alliance.transform.Find("GameObject (dispatch)/GameObject (plans)/ListObject_2").gameObject.activeSelf);

			// The leader's alliance log holds the request; its send button wants an alliance hall, which a new base lacks.
			server.SignIn(leader[0], leader[1]);
			chat = UISystem.instance.panelChat.GetComponent<UIChat>();
			click(UISystem.instance.buttonOpenChat.transform);
			click(chat, "Button (tabAllianceLog)");
			for (int i = 0; i < 5; i++) Engine.RunFrame();
			UIChatRow row = chat.transform.Find("GameObject (container)/Table").GetComponentsInChildren<UIChatRow>().Single(r => r.data != null && r.data.type == "sos");
			Assert.Equal("Send ships", row.transform.Find("Label (message)").GetComponent<UILabel>().text);
			Assert.Equal("Vanguard", chat.transform.Find("Panel (allianceLog)/Label (allianceName)").GetComponent<UILabel>().text);
			click(row, "Button (send)");
			Assert.Equal(Localizable.parse("MSG_BUILD_ALLILANCE_HALL_FOR_REINFORCEMENT"), announcement());
		}
	}
}
