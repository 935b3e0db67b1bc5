using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	const string SKU = "bbg.diamonds.tier1";

	static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// What the scene's view sets: each serialized object field gets a child object of its name.
	static void fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
			if (!f.IsDefined(typeof(SerializeField))) continue;
			GameObject go = child(c.gameObject, f.Name);
			f.SetValue(c, f.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(f.FieldType));
		}
	}

	// The shop panel with the children ShopList.Start looks up. The VIP panel stays hidden: its Start loads
	// colour art these tests have none of.
	static ShopList newShop()
	{
		GameObject panel = new GameObject("Panel (shopList)");
		GameObject container = child(panel, "GameObject (container)");
		container.AddComponent<UIGrid>();
		container.AddComponent<UIScrollView>();
		child(container, "ShopItem");
		GameObject row = child(container, "ShopPaidItem");
		row.AddComponent<UIWidget>();
		row.AddComponent<UIButton>();
		fill(row.AddComponent<ShopPaidItem>());
		child(panel, "GameObject (tabs)");
		GameObject vip = child(panel, "Panel (vip)");
		vip.SetActive(false);
		vip.AddComponent<UIWidget>();
		fill(vip.AddComponent<UIVipStatus>());
		child(panel, "Label (noItem)");
		child(panel, "Button (legal)").AddComponent<UIButton>();
		return panel.AddComponent<ShopList>();
	}

	static void buyFirstItem(ShopList shop)
	{
		shop.openShop(ShopList.CATEGORY_RESOURCES, true);
		GameObject.Find("ShopItem_1").SendMessage("OnClick");
		Assert.True(SceneSystem.PURCHASE.purchaseProcessing);
		for (int i = 0; i < 3; i++) Engine.RunFrame();
		Assert.False(SceneSystem.PURCHASE.purchaseProcessing);
	}

	[Fact]
	public void ShopPurchaseEndsUnpaidUnlessTheTestPaysAndOnlyThenIsValidated()
	{
		StartLocalizable();
		PlayerPrefs.DeleteKey("PURCHASE_RECEIPT_BACKUP");
		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_PRODUCTION;
		DataSystem data = NewData();
		SceneSystem.PURCHASE = new GameObject("Purchase").AddComponent<PurchaseSystem>();
		ShopList shop = newShop();
		data.dataList[6] = J("""{"vip": [{"requirePoint": 0}]}""");
		data.dataList[14] = J("""
			[{"productID": "bbg.diamonds.tier1", "itemID": 1, "itemType": "diamond", "amount": 100, "vipPoint": 10,
			  "icon": "Shop_Icon_Diamond_1", "dispOrder": 1, "enable": true, "origin": true, "popular": false, "estimatedJPY": 120}]
			""");
		data.dataList[1] = J("""[{"layout": [], "vip": {"point": 0}}]""");
		for (int i = 0; i < 3; i++) Engine.RunFrame();
		Assert.True(SceneSystem.PURCHASE.isInited);

		buyFirstItem(shop);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("PURCHASE_RECEIPT_BACKUP", string.Empty));

		AndroidInAppPurchaseManager.SimulatePaidPurchaseForTest(SKU);
		buyFirstItem(shop);
		// The receipt is backed up on the line before validateReceiptWithAddItem sends it.
		SimpleJSON.JSONNode backup = J(PlayerPrefs.GetString("PURCHASE_RECEIPT_BACKUP", "[]"));
		Assert.Equal(1, backup.Count);
		Assert.Contains(SKU, backup[0]["receipt"].Value);
		Assert.Equal(SKU, J(backup[0]["itemDetail"].Value)["productID"].Value);
	}
}
