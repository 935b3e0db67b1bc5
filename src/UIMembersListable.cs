/*
 * Rebuilds an alliance member list from two JSON arrays: the rows of list2 come first, then the
 * rows of list, each group sorted from most trophies to fewest. Old rows under the member
 * container are destroyed, and one prefab row is created per entry, each 72 units below the one
 * before. Every row gets labels, an alternating background, a layout that depends on rank, approve
 * and reject buttons and a submenu button list. The rank counts in list decide whether demotion is
 * offered, and memberType together with each row's rank picks the submenu actions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System;

public class UIMembersListable : MonoBehaviour {

	public void propogateList(SimpleJSON.JSONNode list, SimpleJSON.JSONNode list2, int memberType)
	{

		// demoteMember is set when list holds at least two rank 2 entries or any rank 3 entry.
		// list2 never affects it.
		bool haveVice = false;
		int leaders = 0;
		bool demoteMember = false;
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		for (int i = 0; i < list.Count; i++) {
			// Keys are the entries' indexes in list and values are their trophies, so after
			// sorting each key still leads back to its JSON entry.
			dictionary.Add(i, list[i]["trophies"].AsInt);
			if(list[i]["rank"].AsInt == 3){
				haveVice = true;
			}
			if(list[i]["rank"].AsInt == 2){
				leaders++;
			}
		}

		if(leaders >= 2 || haveVice){
			demoteMember = true;
		}

		Dictionary<int, int> sortedDictionary = sortDictionary(dictionary);

		Dictionary<int, int> dictionary2 = new Dictionary<int, int>();
		for (int i = 0; i < list2.Count; i++) {
			dictionary2.Add(i, list2[i]["trophies"].AsInt);
		}

		Dictionary<int, int> sortedDictionary2 = sortDictionary(dictionary2);
		
		GameObject scrollView = this.gameObject.transform.FindChild ("GameObject (scrollable)" + "/GameObject (member)").gameObject;
		
		foreach(Transform child in scrollView.transform) {
			Destroy(child.gameObject);
		}
		// y is shared by both loops, so list rows continue directly below the list2 rows. With two
		// list2 rows, the first list row gets y 2 and sits at -144.
		int y = 0;
		GameObject allianceSystem = GameObject.Find("Panel (alliance)");
		foreach (KeyValuePair<int, int> item in sortedDictionary2){
			// last is true only for the final list2 row, which the waiting frame uses to close its
			// block.
			createList(item.Key, scrollView, list2, y, memberType, allianceSystem, demoteMember, sortedDictionary2.Count - 1 == y);
			y++;
		}

		foreach (KeyValuePair<int, int> item in sortedDictionary){
			createList(item.Key, scrollView, list, y, memberType, allianceSystem, demoteMember);
			y++;
		} 
		
		NGUITools.AddWidgetCollider(this.gameObject.transform.FindChild ("GameObject (scrollable)").gameObject);
	}

	Dictionary<int, int> sortDictionary(Dictionary<int, int> members){
		// Create a new Dictionary sorted by the values in another Dictionary and return it. We can sort it out by reversing the process, sorting the list and than converting back to a dictionary:

		List<KeyValuePair<int, int>> list = members.ToList();
		// Sorted ascending by trophies and then reversed, so the highest count comes first.
		// ToDictionary keeps the original indexes as keys.
		list.Sort((firstPair, nextPair) =>
		          {
			return firstPair.Value.CompareTo(nextPair.Value);
		}
		          );

		list.Reverse();

		return list.ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
		
	}
	
	void createList(int i, GameObject scrollView, SimpleJSON.JSONNode list, int y, int memberType, GameObject allianceSystem, bool demoteMember, bool last = false){
		GameObject gameObject = (GameObject)Instantiate(Resources.Load("Prefabs/ui/" + "GameObject (allianceListItem)"));
		gameObject.transform.parent = scrollView.transform;
		// y 0 sits at 0 and y 3 at -216.
		gameObject.transform.localPosition = (Vector3.zero + new Vector3(0, -y * 72, 0));
		gameObject.transform.localScale = Vector3.one;
		// The row is named after its JSON index.
		gameObject.name = string.Empty + i;

		gameObject.transform.FindChild("Label (name)").GetComponent<UILabel>().text = list[i]["name"] != null ? list[i]["name"].ToString() : string.Empty;
		gameObject.transform.FindChild("Label (trophies)").GetComponent<UILabel>().text = list[i]["trophies"] != null ? list[i]["trophies"].ToString() : "0";
		gameObject.transform.FindChild("Label (level)").GetComponent<UILabel>().text = list[i]["level"] != null ? list[i]["level"].ToString() : string.Empty;
		gameObject.transform.FindChild("GameObject (intel)/Label (intel)").GetComponent<UILabel>().text = list[i]["intel"] != null ? list[i]["intel"].ToString() : "0";

		GameObject labelName = gameObject.transform.FindChild("Label (name)").gameObject;
		GameObject buttonApprove = gameObject.transform.FindChild("Button (approval)").gameObject;
		GameObject buttonReject = gameObject.transform.FindChild("Button (reject)").gameObject;
		GameObject waitingFrame = gameObject.transform.FindChild("Sprite (frame)").gameObject;
		UISprite background = gameObject.transform.FindChild("Sprite (bg)").GetComponent<UISprite>();
		GameObject objIntel = gameObject.transform.FindChild("GameObject (intel)").gameObject;

		// These start hidden and are shown again only for rank 4 rows below.
		buttonApprove.SetActive(false);
		buttonReject.SetActive(false);
		waitingFrame.SetActive(false);

		// Even and odd y alternate between two background colors, counted across both groups.
		if(y%2 == 0){
		background.color = ColorExtends.SetFromHexString("0E2737");
		} else {
		background.color = ColorExtends.SetFromHexString("0D131C");
		}
	
		if(list[i]["rank"] != null){

			switch(list[i]["rank"].AsInt){
			case 1:
				gameObject.transform.FindChild("Label (type)").GetComponent<UILabel>().text = "◇" + UIAllianceSystem.getMemberTypeString(1);
				break;
			case 2:
				gameObject.transform.FindChild("Label (type)").GetComponent<UILabel>().text = "◇" + UIAllianceSystem.getMemberTypeString(2);
				break;
			case 3:
				labelName.transform.localPosition = new Vector3( labelName.transform.localPosition.x, 0, labelName.transform.localPosition.z );
				gameObject.transform.FindChild("Label (type)").GetComponent<UILabel>().text = "";
				break;
			case 4:
				labelName.transform.localPosition = new Vector3( labelName.transform.localPosition.x, 0, labelName.transform.localPosition.z );
				gameObject.transform.FindChild("Label (type)").GetComponent<UILabel>().text = "";
				waitingFrame.SetActive (true);
				objIntel.SetActive(false);

				// The frame pieces depend on position. The first row keeps top and title and drops
				// the bottom unless it is also last. A later last row keeps only the bottom.
				// Middle rows drop all three, so rank 4 rows starting at y 0 form one framed
				// block.
				if(y == 0) {
				if(!last) {
				waitingFrame.transform.FindChild("Sprite (bottom)").gameObject.SetActive (false);
				}
				} else if (last) {
				waitingFrame.transform.FindChild("Sprite (top)").gameObject.SetActive (false);
				waitingFrame.transform.FindChild("Sprite (title)").gameObject.SetActive (false);
				} else {
				waitingFrame.transform.FindChild("Sprite (bottom)").gameObject.SetActive (false);
				waitingFrame.transform.FindChild("Sprite (top)").gameObject.SetActive (false);
				waitingFrame.transform.FindChild("Sprite (title)").gameObject.SetActive (false);
				}

				// Approve and reject appear only for memberType 1 or 2 and only when the alliance
				// panel was found. Each button's name joins an action prefix with the member's
				// _id, and both buttons use the panel's shared click handler.
				if(memberType == 1 || memberType == 2){
					if(allianceSystem != null){
						buttonApprove.SetActive (true);
						buttonReject.SetActive (true);
						buttonApprove.name = "APPROVAL" + list[i]["_id"].ToString ();
						buttonReject.name = "REJECT" + list[i]["_id"].ToString ();
						EventDelegate.Add(buttonApprove.GetComponent<UIButton>().onClick, allianceSystem.GetComponent<UIAllianceSystem>().buttonClickHandler);
						EventDelegate.Add(buttonReject.GetComponent<UIButton>().onClick, allianceSystem.GetComponent<UIAllianceSystem>().buttonClickHandler);
					}
				}
				break;
			}
		}
			
		UIPlayerSubMenuButton b = gameObject.transform.FindChild("Button (view)").gameObject.GetComponent<UIPlayerSubMenuButton>();

		// The current player's own row, matched by _id against the first Player data entry, offers
		// only Profile whatever the memberType.
		if(list[i]["_id"].ToString() == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString()) {
			b.buttonList = new string[] {"Profile"};

		} else if(memberType == -1) {
			b.buttonList = new string[] {"Profile", "Visit"};
		} else if(memberType == 1) {
			// Under memberType 1, rank 2 rows get the demote option only when demoteMember is set.
			if(list[i]["rank"].AsInt == 2){
				if(demoteMember){
					b.buttonList = new string[] {"Profile", "Visit", "Promote to Leader", "Demote to member", "Kick Out"};
				} else {
					b.buttonList = new string[] {"Profile", "Visit", "Promote to Leader", "Kick Out"};
				}
			} else if (list[i]["rank"].AsInt == 3){
				b.buttonList = new string[] {"Profile", "Visit", "Promote to SubLeader", "Kick Out"};
			} else {
				b.buttonList = new string[] {"Profile", "Visit"};
			}
		} else if(memberType == 2) {
			if(list[i]["rank"].AsInt == 3){
				b.buttonList = new string[] {"Profile", "Visit", "Promote to SubLeader", "Kick Out"};
			} else {
				b.buttonList = new string[] {"Profile", "Visit"};
			}
		} else {
			b.buttonList = new string[] {"Profile", "Visit"};
		}

		b.targetPlayerID = list[i]["_id"] != null ? list[i]["_id"].ToString() : string.Empty;

		// The submenu action closes the alliance panel's popup. Without that panel, no action is
		// set.
		if(allianceSystem != null) {
			b.action = () => {
				allianceSystem.GetComponent<UIAllianceSystem>().popupCloseUI();
			};
		}
	}
}
