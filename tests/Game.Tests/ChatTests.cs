// The alliance chat, opened from its button after the alliance is made and sent through its submit button.
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatTests : GameTest
{
	[Fact]
	public void MessageSentInTheChatComesBackAsTheOwnRow()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			UIAllianceSystem alliance = AllianceTests.createAlliance("Vanguard");
			AllianceTests.click(alliance, "Button (closeAlliance)");

			// The open-chat button, hidden at the start for a player without an alliance, shows and opens the chat.
			Assert.True(UISystem.instance.buttonOpenChat.activeSelf);
			AllianceTests.click(UISystem.instance.buttonOpenChat.transform);
			UIChat chat = UISystem.instance.panelChat.GetComponent<UIChat>();
			Assert.True(chat.gameObject.activeSelf);
			Transform panel = chat.transform.Find("Panel (chatLog)");
			panel.Find("Input").GetComponent<UIInput>().value = "Hello, allies";
			UICamera.Notify(panel.Find("Button (submit)").gameObject, "OnClick", null);

			string playerID = SceneSystem.DATA.dataList[1][0]["_id"].Value;
			Transform table = chat.transform.Find("GameObject (container)/Table");
			UIChatRow row = null;
			Assert.True(BootScene.RunUntil(() => (row = table.GetComponentsInChildren<UIChatRow>().FirstOrDefault(r => r.data != null)) != null, 600));
			Assert.Equal("Hello, allies", row.transform.Find("Label (message)").GetComponent<UILabel>().text);
			Assert.Equal(playerID, row.data.playerID);
			Assert.Equal(string.Empty, panel.Find("Input").GetComponent<UIInput>().value);
		}
	}
}
