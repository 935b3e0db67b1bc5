/*
 * Paged rules viewer. Start collects the arrow and numbered buttons under the pagination object
 * and routes every click to buttonClickHandler. Clicks either change pageIndex, which is clamped
 * and then shown along with updated arrows, or swap the normal pages for one of two sub pages with
 * their own Back button.
 */
using UnityEngine;

public class UIRulesPagination : MonoBehaviour {
	const int MODE_LEAGUE = 0;
	const int MODE_ALLIANCE = 1;
	public int mode = 0;
	
	public int pageIndex;
	public GameObject[] pages;

	public GameObject[] navigation;

	public GameObject arrowLeft;
	public GameObject arrowRight;

	public GameObject pagination;

	public GameObject closeButton;

	public GameObject subPage1;
	public GameObject subPage2;

	void Start(){
		pagination = transform.FindChild("GameObject (pagination)").gameObject;
		// Two children of the pagination object are the arrows; the rest are numbered page
		// buttons.
		navigation = new GameObject[pagination.transform.childCount - 2];
		int i = 0;
		foreach(Transform child in pagination.transform){

			if(child.gameObject.name == "Button (left)"){
				arrowLeft = child.gameObject;
			}else if(child.gameObject.name == "Button (right)"){
				arrowRight = child.gameObject;
			}else{
				// i - 1 assumes the left arrow is the first child, so the first numbered button
				// lands in slot 0.
				navigation[i - 1] = child.gameObject;
			}

			EventDelegate.Set(child.gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
			++i;
		}

		// The close button is found by name in the whole scene, not only under this object.
		closeButton = GameObject.Find("Button (close)");
		if(closeButton != null){
			EventDelegate.Set(closeButton.GetComponent<UIButton>().onClick, buttonClickHandler);
		}

		updateNavigationArrows();
		updatePages();
	}

	public void buttonClickHandler(){
		UIButton current = UIButton.current;

		if(current.name == "Button (viewRewardList)"){
			showSubPage(1);

			return;
		}

		if(current.name == "Button (viewWarFlow)"){
			showSubPage(2);

			return;
		}

		if(current.name == "Button (back)"){
			hideSubPage();

			return;
		}

		if(current.name == "Button (close)"){
			Destroy(gameObject);

			return;
		}

		// Example: on the last of 4 pages, Right sets pageIndex to 4, and updatePages clamps it
		// back to 3 before the arrows read it.
		switch(current.name){
		case "Button (left)":
			--pageIndex;
			break;
		case "Button (right)":
			++pageIndex;
			break;
		case "Button (1)":
			pageIndex = 0;
			break;
		case "Button (2)":
			pageIndex = 1;
			break;
		case "Button (3)":
			pageIndex = 2;
			break;
		case "Button (4)":
			pageIndex = 3;
			break;
		default:

			break;
		}

		// updatePages runs first because it clamps pageIndex, which updateNavigationArrows then
		// uses as an index.
		updatePages();
		updateNavigationArrows();

	}

	private void updateNavigationArrows(){

		if(!arrowLeft || !arrowRight){
			Debug.LogWarning("No navigation arrows");
			return;
		}

		if(pageIndex <= 0){
			arrowLeft.SetActive(false);
			arrowRight.SetActive(true);
		}else if(pageIndex >= navigation.Length - 1){
			arrowLeft.SetActive(true);
			arrowRight.SetActive(false);
		}else{
			arrowLeft.SetActive(true);
			arrowRight.SetActive(true);
		}

		for(int i = 0; i < navigation.Length; ++i){
			navigation[i].GetComponent<UIButton>().isEnabled = true;
		}

		pagination.SetActive(true);
		// The current page's number button is disabled to mark the selected page.
		navigation[pageIndex].GetComponent<UIButton>().isEnabled = false;
	}

	private void updatePages(){
		if(pageIndex < 0){
			pageIndex = 0;
		}else if(pageIndex >= pages.Length){
			pageIndex = pages.Length - 1;
		}

		if(subPage1 != null){
			subPage1.SetActive(false);
		}

		if(subPage2 != null){
			subPage2.SetActive(false);
		}

		for(int i = 0; i < pages.Length; ++i){
			pages[i].SetActive(false);
		}
		
		pages[pageIndex].SetActive(true);
	}

	private void showSubPage(int pageNumber){

		for(int i = 0; i < pages.Length; ++i){
			pages[i].SetActive(false);
		}

		GameObject page = null;

		if(pageNumber == 1){
			page = subPage1;
		}else if(pageNumber == 2){
			page = subPage2;
		}

		// Sub pages take over the view: the normal pages and the pagination bar are hidden.
		page.SetActive(true);

		pagination.SetActive(false);

		GameObject back = page.transform.FindChild("Button (back)").gameObject;

		// The sub page's Back button is wired here to hideSubPage.
		EventDelegate.Set(back.GetComponent<UIButton>().onClick, hideSubPage);



	}

	private void hideSubPage(){
		// Hiding the sub page shows the current page again, and updateNavigationArrows turns the
		// pagination bar back on.
		updatePages();
		updateNavigationArrows();;
	}

}
