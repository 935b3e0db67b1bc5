// Research at the research facility, through the research list, the unit upgrade panel and the facility's sub menu.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ResearchTests : GameTest
{
	static GameObject researchButton(UIResearchSystem research, int id)
	{
		return research.transform.Find("Panel (researchButtons)").Cast<Transform>()
			.Single(t => t.gameObject.activeSelf && t.GetComponent<UISprite>().spriteName == UISystem.iconFromStatusID(id)).gameObject;
	}

	static void click(string name)
	{
		UICamera.Notify(GameObject.Find(name), "OnClick", null);
	}

	static UIResearchSystem openResearch()
	{
		click("Button (research)");
		Engine.RunFrame();
		return Object.FindObjectOfType<UIResearchSystem>();
	}

	static JSONNode droneEntry()
	{
		return SceneSystem.DATA.dataList[1][0]["layout"].AsArray.Single(e => e["id"].AsInt == Status.ID_DRONE_1);
	}

	// The drone's button in the list, then the upgrade panel's button.
	static void researchDrone(ResearchFacility facility, UIResearchSystem research)
	{
		UICamera.Notify(researchButton(research, Status.ID_DRONE_1), "OnClick", null);
		Assert.True(UISystem.instance.panelUnitUpgrade.activeSelf);
		click("Button (upgradeUnit)");
		Assert.True(BootScene.RunUntil(() => facility.isResearching && WebSocketSystem.isSentAll(), 600));
	}

	[Fact]
	public void ResearchingADroneSpendsItsCostAndIsCancelledForHalfOrFinishedForDiamondsFromTheSubMenu()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			ResearchFacility facility = Object.FindObjectOfType<ResearchFacility>();
			Assert.False(facility.isResearching);

			// The tap on the facility, then its sub menu's research button.
			SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(facility.gameObject);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (research)") != null, 60));
			UIResearchSystem research = openResearch();

			// Skill 1's next level needs a level 2 research facility; its info button shows the skill.
			GameObject skill = researchButton(research, Status.ID_SKILL_1);
			Assert.False(skill.GetComponent<UIButton>().isEnabled);
			Assert.Equal(Localizable.parse("MSG_LEVEL_UP_RF").Replace("<level>", "2"), skill.transform.Find("Label (cation)").GetComponent<UILabel>().text);
			UICamera.Notify(skill.transform.Find("Button (info)").gameObject, "OnClick", null);
			Assert.Equal(Status.getNameFromID(Status.ID_SKILL_1) + " (lv.1)", GameObject.Find("Panel (skillInfo)/Label (name)").GetComponent<UILabel>().text);
			click("Panel (skillInfo)/Button (close)");
			Engine.RunFrame();
			Assert.Null(GameObject.Find("Panel (skillInfo)"));

			GameObject drone = researchButton(research, Status.ID_DRONE_1);
			Assert.True(drone.GetComponent<UIButton>().isEnabled);
			Assert.Equal("500", drone.transform.Find("Label (cost)").GetComponent<UILabel>().text);
			// The upgrade panel, decided against: its close button hides it.
			UICamera.Notify(drone, "OnClick", null);
			click("Panel (unitUpgrade)/Button (close)");
			Assert.False(UISystem.instance.panelUnitUpgrade.activeSelf || facility.isResearching);
			researchDrone(facility, research);
			Assert.Equal(500, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			Assert.Equal(2, droneEntry()["level"].AsInt);
			Assert.False(TimeSystem.timeInPast(droneEntry()["built"]));
			Assert.True(research == null);

			// Reopened, the list marks the research in progress; the drone's info button shows it.
			research = openResearch();
			drone = researchButton(research, Status.ID_DRONE_1);
			Assert.False(drone.GetComponent<UIButton>().isEnabled);
			Assert.Equal(Localizable.parse("MSG_UPGRADE_IN_PROGRESS"), drone.transform.Find("Label (cation)").GetComponent<UILabel>().text);
			UICamera.Notify(drone.transform.Find("Button (info)").gameObject, "OnClick", null);
			Assert.Equal(Status.getNameFromID(Status.ID_DRONE_1) + " (lv.2)", UISystem.instance.panelUnitInfo.transform.Find("Label (name)").GetComponent<UILabel>().text);
			// A tap on its health row explains it.
			Transform row = UISystem.instance.panelUnitInfo.transform.Find("GameObject (statusList)/GameObject (statusList)/00000");
			UICamera.Notify(row.gameObject, "OnClick", null);
			Assert.Equal(Localizable.parse("STATUS_DETAIL_HEALTH"), row.Find("Panel (statusViewDetail)(Clone)/Label (text)").GetComponent<UILabel>().text);
			click("Panel (unitInfo)/Button (close)");
			Assert.False(UISystem.instance.panelUnitInfo.activeSelf);
			click("Panel (research)/Button (close)");

			// The sub menu's cancel, confirmed: half the cost comes back.
			click("Button (cancelResearch)");
			Engine.RunFrame();
			click("Panel (confirmation)/Button (yes)");
			Assert.True(BootScene.RunUntil(() => !facility.isResearching && WebSocketSystem.isSentAll(), 600));
			Assert.Equal(750, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			Assert.Equal(1, droneEntry()["level"].AsInt);

			// Researched again, then finished at once: 60 seconds for one diamond.
			researchDrone(facility, openResearch());
			int diamonds = SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt;
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (instantResearch)") != null, 60));
			click("Button (instantResearch)");
			Assert.Equal(Localizable.parse("DIAMONDS_INSTANT_RESEARCH_MSG"), GameObject.Find("Panel (popup)/Label (message)").GetComponent<UILabel>().text);
			Engine.RunFrame();
			Assert.Equal("1", GameObject.Find("Panel (popup)/Button (action)/Label").GetComponent<UILabel>().text);
			click("Panel (popup)/Button (action)");
			Assert.True(BootScene.RunUntil(() => !facility.isResearching && WebSocketSystem.isSentAll(), 600));
			Assert.Equal(diamonds - 1, SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt);
			Assert.Equal(2, droneEntry()["level"].AsInt);
			Assert.True(TimeSystem.timeInPast(droneEntry()["built"]));
		}
	}
}
