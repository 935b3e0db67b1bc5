// Job 4: research at the research facility, through the research list and the unit upgrade panel.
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

	[Fact]
	public void ResearchingADroneSpendsItsCostAndRunsAtTheFacilityWhileLockedEntriesShowWhy()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			ResearchFacility facility = Object.FindObjectOfType<ResearchFacility>();
			Assert.False(facility.isResearching);

			// The tap on the facility, then its sub menu's research button.
			SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(facility.gameObject);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (research)") != null, 60));
			UICamera.Notify(GameObject.Find("Button (research)"), "OnClick", null);
			UIResearchSystem research = Object.FindObjectOfType<UIResearchSystem>();
			Engine.RunFrame();

			// Skill 1's next level needs a level 2 research facility.
			GameObject skill = researchButton(research, Status.ID_SKILL_1);
			Assert.False(skill.GetComponent<UIButton>().isEnabled);
			Assert.Equal(Localizable.parse("MSG_LEVEL_UP_RF").Replace("<level>", "2"), skill.transform.Find("Label (cation)").GetComponent<UILabel>().text);

			GameObject drone = researchButton(research, Status.ID_DRONE_1);
			Assert.True(drone.GetComponent<UIButton>().isEnabled);
			Assert.Equal("500", drone.transform.Find("Label (cost)").GetComponent<UILabel>().text);

			UICamera.Notify(drone, "OnClick", null);
			UIUnitUpgrade upgrade = UISystem.instance.panelUnitUpgrade.GetComponent<UIUnitUpgrade>();
			Assert.True(upgrade.gameObject.activeSelf);
			upgrade.upgradeUnit();

			Assert.True(BootScene.RunUntil(() => facility.isResearching && WebSocketSystem.isSentAll(), 600));
			Assert.Equal(Status.ID_DRONE_1, (int)facility.currentResearchStatus.id);
			JSONNode player = SceneSystem.DATA.dataList[1][0];
			Assert.Equal(500, player["resource1"].AsInt);
			JSONNode entry = player["layout"].AsArray.Single(e => e["id"].AsInt == Status.ID_DRONE_1);
			Assert.Equal(2, entry["level"].AsInt);
			Assert.False(TimeSystem.timeInPast(entry["built"]));
			Assert.True(research == null);

			// Reopened, the list marks the research in progress and offers it no more.
			UICamera.Notify(GameObject.Find("Button (research)"), "OnClick", null);
			research = Object.FindObjectOfType<UIResearchSystem>();
			Engine.RunFrame();
			drone = researchButton(research, Status.ID_DRONE_1);
			Assert.False(drone.GetComponent<UIButton>().isEnabled);
			Assert.Equal(Localizable.parse("MSG_UPGRADE_IN_PROGRESS"), drone.transform.Find("Label (cation)").GetComponent<UILabel>().text);
		}
	}
}
