// Job 11: the alliance panel as the profile, the chat and the rankings open it, driven through its buttons' handler.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class AllianceTests : GameTest
{
	// What the panel's prefab buttons call: its handler, with the clicked button as UIButton.current.
	internal static void click(UIAllianceSystem alliance, string path)
	{
		UIButton.current = alliance.transform.Find(path).GetComponent<UIButton>();
		alliance.buttonClickHandler();
		UIButton.current = null;
	}

	static string announcement()
	{
		Engine.RunFrame();
		return UISystem.instance.transform.Find("Label (announcement)").GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Opens the alliance panel at home and creates an alliance of the given name from its settings page.
	/// </summary>
	internal static UIAllianceSystem createAlliance(string name, bool tryEmptyName = false)
	{
		UIAllianceSystem alliance = SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)").GetComponent<UIAllianceSystem>();
		Assert.True(BootScene.RunUntil(() => alliance.createJoinUI.activeSelf && WebSocketSystem.isSentAll(), 600));
		click(alliance, "GameObject (createJoin)/Button (createAlliance)");
		Assert.True(alliance.settingsUI.activeSelf);
		if (tryEmptyName) {
			// A nameless alliance is refused with a message, and nothing is sent.
			click(alliance, "GameObject (settings)/Button (createSettings)");
			Assert.Equal(Localizable.parse("MSG_INPUT_ALLIANCE_NAME"), announcement());
			Assert.True(WebSocketSystem.isSentAll());
			Assert.Equal("-1", SceneSystem.DATA.dataList[1][0]["alliance"].Value);
		}
		alliance.settingsUI.GetComponent<UIAllianceSetting>().nameLabel.value = name;
		click(alliance, "GameObject (settings)/Button (createSettings)");
		Assert.True(BootScene.RunUntil(() => alliance.inAllianceUI.activeSelf && WebSocketSystem.isSentAll(), 600));
		return alliance;
	}

	[Fact]
	public void PlayerPaysForANewAllianceAndLeadsIt()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt;
			UIAllianceSystem alliance = createAlliance("Vanguard", true);

			JSONNode player = SceneSystem.DATA.dataList[1][0];
			Assert.Equal(SceneSystem.DATA.dataList[8]["_id"].Value, player["alliance"].Value);
			Assert.Equal(resource1 - SceneSystem.DATA.dataList[6]["alliance"]["allianceCreateCost"].AsInt, player["resource1"].AsInt);
			Transform list = alliance.inAllianceUI.transform.Find("GameObject (list)/GameObject (scrollable)");
			Assert.Equal("Vanguard", list.Find("GameObject (header)/Label (allianceName)").GetComponent<UILabel>().text);
			Assert.Equal("1/50", list.Find("GameObject (header)/Label (allianceMembers)").GetComponent<UILabel>().text);
			Transform row = list.Find("GameObject (member)/0");
			Assert.Equal(BootScene.PlayerName, row.Find("Label (name)").GetComponent<UILabel>().text);
			Assert.Equal("◇" + UIAllianceSystem.getMemberTypeString(UIAllianceSystem.ALLIANCE_MEMBER_TYPE_LEADER), row.Find("Label (type)").GetComponent<UILabel>().text);
			Assert.Equal(UIAllianceSystem.ALLIANCE_MEMBER_TYPE_LEADER, alliance.memberType);
			Assert.True(alliance.settingsButton.activeSelf);
		}
	}

	[Fact]
	public void SosRequestIsPostedToTheAllianceLogAndTheNextWaitsForTheInterval()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			click(createAlliance("Vanguard"), "Button (closeAlliance)");
			UIChat chat = UISystem.instance.panelChat.GetComponent<UIChat>();
			chat.openChatLog(UISystem.instance.buttonOpenChat);
			SceneSystem.DATA.addChatLog("Hello, allies");
			// What the alliance hall's sub menu and the request panel's send button call.
			UISosRequest sos = UISystem.instance.GetComponentInChildren<UISosRequest>(true);
			sos.open();
			Assert.True(sos.gameObject.activeSelf);
			sos.inputHelp.value = "Send ships";
			sos.submit();
			Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && SceneSystem.DATA.chatSystem.getChatDataList().Count() == 2, 600));

			UICamera.Notify(chat.transform.Find("Button (tabAllianceLog)").gameObject, "OnClick", null);
			for (int i = 0; i < 5; i++) Engine.RunFrame();
			UIChatRow[] rows = chat.transform.Find("GameObject (container)/Table").GetComponentsInChildren<UIChatRow>().Where(r => r.data != null).ToArray();
			Assert.Single(rows);
			Assert.Equal("sos", rows[0].data.type);
			Assert.Equal("Send ships", rows[0].transform.Find("Label (message)").GetComponent<UILabel>().text);
			Assert.Equal("Vanguard", chat.transform.Find("Panel (allianceLog)/Label (allianceName)").GetComponent<UILabel>().text);

			sos.open();
			Assert.Equal(Localizable.parse("MSG_WAIT_BEFORE_NEXT_REQUEST"), announcement());
			Assert.False(sos.gameObject.activeSelf);
		}
	}
}
