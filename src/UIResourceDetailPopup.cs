/*
 * Popup panel that shows one resource's localized name, its maximum stock and, for the first two
 * resources, its hourly production. create loads the prefab, parents it and matches the parent's
 * layer. The overload then sets resourceID before Start runs and fills the labels.
 */
using UnityEngine;

public class UIResourceDetailPopup : MonoBehaviour {
	private const string PREFAB_PATH = "Prefabs/ui/Panel (resourceDetail)";

	public const int RESOURCE_NONE = -1;
	public const int RESOURCE_1 = 0;
	public const int RESOURCE_2 = 1;
	public const int RESOURCE_3 = 2;

	/// <summary>
	/// This must be set before Start runs; if it is left at RESOURCE_NONE, the labels stay
	/// unfilled.
	/// </summary>
	public int resourceID = RESOURCE_NONE;
	
	[SerializeField]
	private UILabel resourceNameLabel = null;

	[SerializeField]
	private UILabel maxStockLabel = null;

	[SerializeField]
	private UILabel productPerHourLabel = null;

	[SerializeField]
	private UISprite windowSprite = null;

	void Start() {
		if(resourceID == RESOURCE_NONE){
			Debug.LogWarning("Not set resourceID");
			return;
		}

		// The key uses a 1-based two-digit number, e.g. RESOURCE_1 (0) becomes RESOURCE_NAME_01.
		resourceNameLabel.text = Localizable.parse(string.Format("RESOURCE_NAME_{0:00}", resourceID + 1));

		// 생산량
		if(resourceID == RESOURCE_1 || resourceID == RESOURCE_2){

			string str = Localizable.parse("RESOURCE_DETAIL_PRODUNTION_PER_HOUR");
			productPerHourLabel.text 
					= str.Replace("<product_per_hour>", SceneSystem.DATA.getBaseTotalResourcesPerHour()[resourceID].ToString());

		}else{
			// 펄은 레이블 하나만 사용한다.
			maxStockLabel.transform.localPosition = productPerHourLabel.transform.localPosition;
			// 생산랑 숨기기
			productPerHourLabel.gameObject.SetActive(false);

			// The third resource has no production line, so its max-stock label moves into that
			// slot and the window shrinks to height 150.
			windowSprite.height = 150;
		}

		// 최대 보유량
		string text = Localizable.parse("RESOURCE_DETAIL_MAX_STOCK");
		maxStockLabel.text 
				= text.Replace("<max_stock>", SceneSystem.DATA.getMaxResourceLevels(0)[resourceID].ToString());


	}
	
	public void close(){
		Destroy(gameObject);
	}

	public static UIResourceDetailPopup create(Transform parent){

		UIResourceDetailPopup prefab 
				= Resources.Load<UIResourceDetailPopup>(PREFAB_PATH);
		
		UIResourceDetailPopup newObject 
				= Instantiate<UIResourceDetailPopup>(prefab);
		newObject.transform.parent = parent;
		newObject.transform.localScale = prefab.transform.localScale;
		newObject.transform.localPosition = Vector3.zero;
		// The layer is copied from the parent so the camera that draws the parent also draws the
		// popup.
		NGUITools.SetLayer(newObject.gameObject, parent.gameObject.layer);
		
		return newObject;
	}

	public static UIResourceDetailPopup create(Transform parent, int resource_id){

		UIResourceDetailPopup window = create(parent);
		// This is set right after instantiation, which is before Start runs, so Start sees the id.
		window.resourceID = resource_id;

		return window;
	}
}
