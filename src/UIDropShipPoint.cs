/*
 * Fills one ranked point in the drop-ship screen: a number frame sprite chosen by rank, a ship
 * icon chosen by id, and a label reading LEADER for rank 1 and SUB otherwise.
 */
using UnityEngine;

/// <summary>
/// DropShip画面の中央にあるポイント
/// </summary>
public class UIDropShipPoint : MonoBehaviour {

	private const string NUMBER_SPRITE_PREFIX="DropShip_Numberframe";

	public UISprite numberSprite;
	public UISprite iconSprite;
	public UILabel rankLabel;

	/// <summary>
	/// 順位とShipIDからUIのスプライト名を変える
	/// </summary>
	/// <param name="index"></param>
	/// <param name="ship_id"></param>
	public void setData(int index, int ship_id){
		// The rank is appended to the prefix, e.g. index 2 selects the prefix followed by "2".
		numberSprite.spriteName = NUMBER_SPRITE_PREFIX + index.ToString();
		iconSprite.spriteName = getIconFromID(ship_id);
		if (index == 1) {
			rankLabel.text = "LEADER";
		} else{
			rankLabel.text = "SUB";
		}
	}

	private string getIconFromID(int id){
		string sprite = string.Empty;
		//使う可能性がある場合もあるのでデータベーステーブル引っ張らずに全種持っていく
		switch (id) {
			case 100:
				sprite = "DropShip_Icon_CapicalShip_01";
				break;
			case 101:
				sprite = "DropShip_Icon_CapicalShip_02";
				break;
			case 102:
				sprite = "DropShip_Icon_CapicalShip_03";
				break;
			case 103:
				sprite = "DropShip_Icon_CapicalShip_04";
				break;
			case 104:
				sprite = "DropShip_Icon_CapicalShip_05";
				break;
		}
		return sprite;
	}
}
