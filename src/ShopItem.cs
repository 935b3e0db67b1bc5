/*
 * Fills one building card in the shop grid from a hashtable that ShopList.buildGenericList
 * assembles for a civic or military structure. It shows the icon, build time, two resource costs,
 * the built/max count, the description and any locked message. Each cost turns red when it exceeds
 * the player's stock. The hashtable is kept in data so that ShopList.buttonClickHandler can read
 * the costs and build time back when the card is tapped.
 */
using System;
using System.Collections;


using UnityEngine;


public class ShopItem : MonoBehaviour {
	/// <summary>
	/// Background tint applied only when the card carries a non-empty lockedMessage.
	/// </summary>
	private static readonly Color ITEM_BASE_DISABLE_COLOR = new Color(0.2f, 0.2f, 0.2f);

	/// <summary>
	/// Set by updateDisplay; read on tap for costResource2, costResource3 and time.
	/// </summary>
	public Hashtable data;


	[SerializeField] private
	UILabel buildCountLabel;

	[SerializeField] private
	UILabel buildTimeLabel;

	[SerializeField] private
	ResourceParts cost1;

	[SerializeField] private
	ResourceParts cost2;

	[SerializeField] private
	UILabel descriptionLabel;

	[SerializeField] private
	UILabel lockedLabel;

	[SerializeField] private
	UILabel nameLabel;

	[SerializeField] private
	GameObject buildableModeObjectRoot;

	[SerializeField] private
	UISprite backGroundSprite;

	[SerializeField] private
	UISprite iconSprite;

	[SerializeField] private
	UISprite timeSprite;


	/// <summary>
	/// Groups one cost row so the whole row can be removed through root when its cost is zero.
	/// </summary>
	[Serializable]
	public class ResourceParts {
		public GameObject root;
		public UILabel    label;
		public UISprite   sprite;
	}

	/// <summary>
	/// For categories other than civic and military, only the name is set and the icon is made
	/// pixel perfect.
	/// </summary>
	public void updateDisplay(int category, Hashtable hash) {
		data = hash;
		nameLabel.text = hash["name"].ToString();
		if (category == ShopList.CATEGORY_MILITARY || category == ShopList.CATEGORY_CIVIC) {
			iconSprite.spriteName = hash["icon"].ToString ();
			buildTimeLabel.text   = TimeSystem.secondsToTime(int.Parse (hash["time"].ToString ()));

			// cost1 shows costResource2 and cost2 shows costResource3, each compared with the
			// first Player record's resource2 or resource3.
			int cost1Amount = int.Parse(hash["costResource2"].ToString());
			if (cost1Amount > SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource2"].AsInt)
				cost1.label.color = Color.red;

			cost1.label.text = hash["costResource2"].ToString ();

			int cost2Amount = int.Parse(hash["costResource3"].ToString());
			if (cost2Amount > SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource3"].AsInt)
				cost2.label.color = Color.red;

			// A zero second cost destroys that row entirely, e.g. costResource3 "0" leaves a
			// single cost row.
			if (cost2Amount > 0)
				cost2.label.text = hash["costResource3"].ToString ();
			else
				Destroy (cost2.root);

			// With built 2 and maxBuildable 3, the "<amount>" placeholder becomes a line break
			// followed by "2/3".
			buildCountLabel.text = Localizable.parse ("SHOP_BUILT_PREFIX").Replace ("<amount>", "\n" + hash["built"] + "/" + hash["maxBuildable"]);
			descriptionLabel.text = hash["description"].ToString ();

			// ShopList sets lockedMessage only on cards it also renamed to "ShopItem_disabled_",
			// so the greyed look matches the tap behaviour.
			if (hash["lockedMessage"] != null && hash["lockedMessage"].ToString () != string.Empty) {
				lockedLabel.text = hash["lockedMessage"].ToString ();
				lockedLabel.gameObject.SetActive (true);
				iconSprite.color = Color.gray;
				backGroundSprite.color = ITEM_BASE_DISABLE_COLOR;
				buildableModeObjectRoot.SetActive(false);
			} else {
				iconSprite.color = Color.white;
				lockedLabel.gameObject.SetActive (false);
			}
		}
		
		// Resizes the icon to the newly assigned sprite's native size.
		iconSprite.MakePixelPerfect ();
	}
}
