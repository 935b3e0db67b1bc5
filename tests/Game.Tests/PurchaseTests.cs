// The shop from home: a structure for resources, one the player cannot afford, VIP, the
// monthly pass that the store leaves unbought, the quartz merchant once an element refinery stands,
// and a purchase that only the test's own call makes paid, which the server does not grant.
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	static void click(string path)
	{
		UICamera.Notify(GameObject.Find(path), "OnClick", null);
	}

	static string text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static JSONNode player
	{
		get { return SceneSystem.DATA.dataList[1][0]; }
	}

	[Fact]
	public void TheShopSellsStructuresAndTheMerchantQuartzWhileThePaidItemsAreNeverGranted()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			GameObject shop = UISystem.instance.panelShopList;

			// The element refinery, which the star command's level 1 allows; its row shows the price it is charged.
			UICamera.Notify(UISystem.instance.buttonShop, "OnClick", null);
			Assert.Equal("800", text("ShopItem_8/GameObject (cost1)/Label"));
			HomeBaseTests.buy("Button (tab1)", "ShopItem_8", Status.ID_ELEMENT_REFINERY);
			Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && !shop.activeSelf, 600));
			Assert.Equal(200, player["resource2"].AsInt);

			// The turret is beyond the 200 left: the popup offers the missing resources for diamonds.
			HomeBaseTests.buy("Button (tab2)", "ShopItem_1", Status.ID_TURRET_2);
			GameObject popup = UISystem.instance.panelPopup;
			Assert.True(popup.activeSelf && popup.transform.Find("GameObject (missingResources)").gameObject.activeSelf);
			click("Panel (popup)/Button (closePopup)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("GameObject (8)[0]") == null && !popup.activeSelf, 10));

			// The paid items with VIP; the monthly pass is not bought.
			UICamera.Notify(UISystem.instance.buttonShop, "OnClick", null);
			click("Button (tab4)");
			Assert.Equal("0 / 100", text("Panel (vip)/Label (nextPoint)"));
			Assert.Equal("600", text("ShopItem_1/Label (amount)"));
			Assert.Equal(string.Empty, text("ShopItem_1/Label (remaining)"));
			click("Button (vipInfo)");
			Engine.RunFrame();
			Assert.Equal(Localizable.parse("MSG_REQUIRED_VIP_POINT").Replace("<amount>", "0"), text("Panel (vipInfo)(Clone)/GameObject (table)/0"));
			click("Panel (vipInfo)(Clone)/Button (close)");

			// The store answers the pass unpaid: the shop closes and nothing is granted.
			click("ShopItem_1");
			Assert.True(BootScene.RunUntil(() => !SceneSystem.PURCHASE.purchaseProcessing && !shop.activeSelf, 10));
			Assert.True(SceneSystem.DATA.monthlyPassSystem.getRemainingDays() <= 0);
			Assert.Equal(50, player["diamonds"].AsInt);
			Assert.Equal(string.Empty, PlayerPrefs.GetString("PURCHASE_RECEIPT_BACKUP", string.Empty));

			// The next start: the refinery stands, so the quartz merchant visits and sells for diamonds.
			GameTest.Clear();
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (quartzMerchant)") != null, 60));
			click("Button (quartzMerchant)");
			Assert.Equal("0 / 1", text("Panel (quartzMerchant)(Clone)/Label (buyCount)"));
			Assert.Equal("10", text("Panel (quartzMerchant)(Clone)/Button (buy)/Label (price)"));
			click("Panel (quartzMerchant)(Clone)/Button (buy)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Label (quartz)") != null, 600));
			Assert.Equal(40, player["diamonds"].AsInt);
			Assert.Equal(1, player["elementSystem"]["quartzes"].Count);
			// That was VIP 0's one sale: a tap a second after the quartz shows ends its effect (the stand-ins tap a world
			// object), the panel closes and the merchant sells no more.
			float shown = Time.time;
			Assert.True(BootScene.RunUntil(() => Time.time > shown + 1f, 600));
			UICamera.Notify(GameObject.Find("GameObject (" + Status.ID_SPACE_STATION + ")[0]"), "OnClick", null);
			Assert.True(BootScene.RunUntil(() => UIQuartzMerchant.instance == null && GameObject.Find("Button (quartzMerchant)") == null, 600));
			Assert.Equal(-1, player["elementSystem"]["merchant"]["price"].AsInt);
			Assert.Equal(40, player["diamonds"].AsInt);

			// Made paid by the test, the diamonds are sent with their receipt, backed up first; the
			// server refuses the receipt and grants nothing.
			AndroidInAppPurchaseManager.SimulatePaidPurchaseForTest("bbg.diamonds.tier1");
			UICamera.Notify(UISystem.instance.buttonShop, "OnClick", null);
			click("Button (tab4)");
			click("ShopItem_2");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (error)") != null, 600));
			JSONNode backup = J(PlayerPrefs.GetString("PURCHASE_RECEIPT_BACKUP", "[]"));
			Assert.Equal("bbg.diamonds.tier1", J(backup[0]["itemDetail"].Value)["productID"].Value);
			Assert.Equal(40, player["diamonds"].AsInt);
		}
	}
}
