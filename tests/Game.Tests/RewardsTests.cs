// Job 14: rewards and news, from home as the program rests there.
using UnityEngine;
using Xunit;

public class RewardsTests : GameTest
{
	[Fact]
	public void SnsRewardIsPaidOnceThroughTheServer()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			DataSystem data = SceneSystem.DATA;
			int diamonds = data.dataList[1][0]["diamonds"].AsInt;
			int amount = data.dataList[(int)DataSystem.DataType.Settings]["sns"]["fb"]["amount"].AsInt;

			// As the settings panel's Facebook button does.
			UISystem.instance.StartCoroutine(data.snsRewardSystem.openSNS("fb"));
			Assert.True(BootScene.RunUntil(() => Object.FindObjectOfType<UICommonConfirm>() != null, 300));
			UICommonConfirm popup = Object.FindObjectOfType<UICommonConfirm>();
			Assert.Equal(Localizable.parse("MSG_SNS_REWARD").Replace("<amount>", amount.ToString()), popup.message);
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			Assert.Equal(diamonds + amount, data.dataList[1][0]["diamonds"].AsInt);
			Assert.True(data.dataList[1][0]["snsRewards"]["fb"].AsBool);
			popup.onYes();
			Engine.RunFrame();

			// A second visit only opens the page.
			UISystem.instance.StartCoroutine(data.snsRewardSystem.openSNS("fb"));
			for (int i = 0; i < 10; i++) Engine.RunFrame();
			Assert.True(WebSocketSystem.isSentAll());
			Assert.Null(Object.FindObjectOfType<UICommonConfirm>());
			Assert.Equal(diamonds + amount, data.dataList[1][0]["diamonds"].AsInt);
		}
	}

	[Fact]
	public void RankingsListThePlayerAndSwitchToAlliances()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			// As the home menu's ranking button does.
			UIRankings.open();
			Assert.True(BootScene.RunUntil(() => GameObject.Find("rankingColumn000") != null, 300));
			Transform row = GameObject.Find("rankingColumn000").transform;
			Assert.Equal(BootScene.PlayerName, row.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", row.FindChild<UILabel>("Label (rank)").text);
			// The player's own row is highlighted and opens no menu.
			Assert.True(row.FindChild("Sprite (column)").gameObject.activeSelf);
			Assert.True(string.IsNullOrEmpty(row.GetComponent<UIPlayerSubMenuButton>().targetPlayerID));

			UIRankings rankings = Object.FindObjectOfType<UIRankings>();
			GameObject allianceTab = rankings.tabs[1].gameObject;
			UICamera.Notify(allianceTab, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("GameObject (allianceRanking)") != null, 300));
			Assert.Null(GameObject.Find("GameObject (ranking)"));
			Assert.Equal("Shop_Button_On_Tab", allianceTab.transform.FindChild<UISprite>("Background").spriteName);
			Assert.Equal("Shop_Button_Off_Tab", rankings.tabs[0].transform.FindChild<UISprite>("Background").spriteName);
		}
	}
}
