/*
 * Sets this object's UISprite name once at Start from timableObject's Status id. The build-status
 * object uses the structure icon and research uses the status icon. Other objects use the
 * structure icon only at level 1.
 */
using UnityEngine;

public class BuildIconChangable : MonoBehaviour
{
	public GameObject timableObject ;
	public bool isResearch = false ;
	private void Start(){
		if (timableObject.name == "GameObject (buildStatus)") {
			gameObject.GetComponent<UISprite>().spriteName = UISystem.structureIconFromID((int)timableObject.GetComponent<Status>().id);
		} else if (isResearch) {
			gameObject.GetComponent<UISprite>().spriteName = UISystem.iconFromStatusID((int)timableObject.GetComponent<Status>().id);
		} else {
			// Objects with no Status, or above level 1, show the upgrading icon.
			if (timableObject.GetComponent<Status>() != null && timableObject.GetComponent<Status>().level == 1){
				gameObject.GetComponent<UISprite>().spriteName = UISystem.structureIconFromID((int)timableObject.GetComponent<Status>().id);
			} else {
				gameObject.GetComponent<UISprite>().spriteName = "HomeBase_Icon_Upgrading";
			}
		}
	}
}
