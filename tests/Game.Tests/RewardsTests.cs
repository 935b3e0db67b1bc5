// Rewards and news, from home as the program rests there.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots its own server, plays past the lessons, then drives the home UI by sending
/// OnClick to named children and running frames until the expected state appears.
/// </summary>
public class RewardsTests : GameTest
{
	static void click(Transform root, string path)
	{
		// If the path is not found, Find returns null and the gameObject access throws, so the
		// test fails at the click itself.
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	[Fact]
	public void SnsRewardIsPaidOnceThroughTheServer()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			DataSystem data = SceneSystem.DATA;
			// The starting balance is read before any click so that the payout can be checked as a
			// difference.
			int diamonds = data.dataList[1][0]["diamonds"].AsInt;
			// For example, an amount of 10 with 50 diamonds at the start expects 60 afterwards.
			int amount = data.dataList[(int)DataSystem.DataType.Settings]["sns"]["fb"]["amount"].AsInt;

			// The settings panel's SNS tab and its Facebook button.
			Transform settings = UISystem.instance.panelSettings.transform;
			click(UISystem.instance.transform, "Panel (sideMenu)/Button (settings)");
			// One frame lets the side-menu click take effect before the panel's own buttons are
			// clicked.
			Engine.RunFrame();
			click(settings, "Button (tabSNS)");
			click(settings, "GameObject (social)/Button (fb)");
			// RunUntil runs up to 300 frames and reports whether the popup appeared within them.
			Assert.True(BootScene.RunUntil(() => Object.FindObjectOfType<UICommonConfirm>() != null, 300));
			UICommonConfirm popup = Object.FindObjectOfType<UICommonConfirm>();
			Assert.Equal(Localizable.parse("MSG_SNS_REWARD").Replace("<amount>", amount.ToString()), popup.message);
			// Waiting until everything is sent means the server exchange is over before the
			// balance and flag are checked.
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			Assert.Equal(diamonds + amount, data.dataList[1][0]["diamonds"].AsInt);
			Assert.True(data.dataList[1][0]["snsRewards"]["fb"].AsBool);
			click(popup.transform, "GameObject (buttons)/Button (yes)");
			Engine.RunFrame();

			// A second visit only opens the page.
			click(settings, "GameObject (social)/Button (fb)");
			// Ten frames give the second click time to send anything. No pending message, no popup
			// and an unchanged balance show that it claimed nothing.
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
			s.StartPastTheLessons();
			// The count is recorded first so that closing can be checked to restore it exactly.
			int blocking = UISystem.blockingUICount;
			click(UISystem.instance.transform, "Panel (sideMenu)/Button (ranking)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("rankingColumn000") != null, 300));
			Transform row = GameObject.Find("rankingColumn000").transform;
			Assert.Equal(BootScene.PlayerName, row.FindChild<UILabel>("Label (name)").text);
			Assert.Equal("1", row.FindChild<UILabel>("Label (rank)").text);
			// The player's own row is highlighted and opens no menu.
			Assert.True(row.FindChild("Sprite (column)").gameObject.activeSelf);
			// An empty target ID gives the row's sub-menu button no other player to act on.
			Assert.True(string.IsNullOrEmpty(row.GetComponent<UIPlayerSubMenuButton>().targetPlayerID));

			UIRankings rankings = Object.FindObjectOfType<UIRankings>();
			GameObject allianceTab = rankings.tabs[1].gameObject;
			UICamera.Notify(allianceTab, "OnClick", null);
			// The switch replaces the ranking list object with the alliance one, so one must be
			// found and the other gone.
			Assert.True(BootScene.RunUntil(() => GameObject.Find("GameObject (allianceRanking)") != null, 300));
			Assert.Null(GameObject.Find("GameObject (ranking)"));
			Assert.Equal("Shop_Button_On_Tab", allianceTab.transform.FindChild<UISprite>("Background").spriteName);
			Assert.Equal("Shop_Button_Off_Tab", rankings.tabs[0].transform.FindChild<UISprite>("Background").spriteName);

			// Its close button ends the panel and the UI it blocked.
			click(rankings.transform, "Button (close)");
			Engine.RunFrame();
			Assert.Null(Object.FindObjectOfType<UIRankings>());
			Assert.Equal(blocking, UISystem.blockingUICount);
		}
	}

	[Fact]
	public void AchievementsAndNewsOpenFromTheSideMenu()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			Transform ui = UISystem.instance.transform;
			click(ui, "Panel (sideMenu)/Button (achievements)");
			UIAchievementsSystem achievements = Object.FindObjectOfType<UIAchievementsSystem>();
			// The template, then a row per achievement: trophies, then the level (1 of 3).
			Transform level = achievements.transform.Find("GameObject (list)/Table").GetChild(2);
			Assert.Equal("1/3", level.FindChild<UILabel>("GameObject (progressBar)/Label (amount)").text);
			Assert.Equal("0 / 6", achievements.transform.FindChild<UILabel>("Label (completedNum)").text);
			click(achievements.transform, "Button (acheivementsClose)");
			// The close only takes effect after a frame, before FindObjectOfType can report the
			// panel gone.
			Engine.RunFrame();
			Assert.Null(Object.FindObjectOfType<UIAchievementsSystem>());

			click(ui, "Panel (sideMenu)/Button (news)");
			// The first message row appears only after frames run, and it must carry the player's
			// name.
			Assert.True(BootScene.RunUntil(() => GameObject.Find("messageColumn000") != null, 300));
			Assert.Equal(BootScene.PlayerName, GameObject.Find("messageColumn000").transform.FindChild<UILabel>("Label (buttonTitle)").text);
			click(Object.FindObjectOfType<UINewsAndMessagesSystem>().transform, "Button (close)");
			Engine.RunFrame();
			Assert.Null(Object.FindObjectOfType<UINewsAndMessagesSystem>());
		}
	}
}
