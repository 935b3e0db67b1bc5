/*
 * Shows a cancel confirmation for a build, a research or element generation, chosen by mode, and
 * performs the cancellation when the player accepts. It reuses the shared confirmation prefab.
 * Start builds it under the UI object, wires its buttons through NGUI click delegates and turns
 * the yes button into a plain OK button with a half-refund message. While enabled it holds a
 * blocking-UI entry, and both buttons end in Destroy(this), whose OnDestroy removes the panel and
 * decrements the popup counter.
 */
using UnityEngine;
using System.Collections;

public class Confirmation : MonoBehaviour {

	public const int CANCEL_BUILD = 0;
	public const int CANCEL_RESEARCH = 1;
	public const int CANCEL_ELEMENT_GENERATION = 2;

	/// <summary>
	/// Read in Start and in yesHandler, so a caller must set it right after AddComponent, before
	/// Start runs.
	/// </summary>
	public int mode = 0;
	
	GameObject confirmationPanel;

	/// <summary>
	/// Paired with OnDisable, so destroying the component also pops the blocking entry it pushed.
	/// </summary>
	void OnEnable() {
		UISystem.pushBlockingUI ();   
	}

	void OnDisable() {
		UISystem.popBlockingUI ();
	}

	void Start() {
		SceneSystem.POPUP_COUNT++;

		if(GameObject.Find("Panel (confirmation)") != null) {
			Destroy(this);
			return;
		}
		
		confirmationPanel = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (confirmation)"));
		confirmationPanel.transform.parent = GameObject.Find("UI").transform;
		confirmationPanel.transform.localPosition = Vector3.zero;
		confirmationPanel.transform.localScale = Vector3.one;
		confirmationPanel.name = "Panel (confirmation)";

		GameObject yes = confirmationPanel.transform.FindChild("Button (yes)").gameObject;
		GameObject no = confirmationPanel.transform.FindChild("Button (no)").gameObject;

		// Set replaces any click delegates already on the prefab's buttons rather than adding to
		// them.
		EventDelegate.Set(yes.GetComponent<UIButton>().onClick, yesHandler);
		EventDelegate.Set(no.GetComponent<UIButton>().onClick, noHandler);
		
		// Any mode other than the constants keeps the prefab's title text.
		if(mode == CANCEL_BUILD) {
			confirmationPanel.transform.FindChild("GameObject (title)/Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_TITLE_CANCEL_BUILD");
		} else if(mode == CANCEL_RESEARCH) {
			confirmationPanel.transform.FindChild("GameObject (title)/Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_TITLE_CANCEL_RESEARCH");
		} else if(mode == CANCEL_ELEMENT_GENERATION) {
			confirmationPanel.transform.FindChild("GameObject (title)/Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_TITLE_CANCEL_ELEMENT_GENERATION");
		}
		confirmationPanel.transform.FindChild("Label (message)").GetComponent<UILabel>().text = Localizable.parse("MSG_HALF_REFUNDED");
		// The chained assignment gives the current sprite and the idle-state sprite the same name.
		yes.GetComponent<UISprite>().spriteName = yes.GetComponent<UIButton>().normalSprite = "Common_Button_01";
		Destroy(yes.transform.FindChild("Sprite").gameObject);
		UILabel label = yes.transform.FindChild("Label (aux)").GetComponent<UILabel>();
		label.text = "OK";
		label.pivot = UIWidget.Pivot.Center;
		label.transform.localPosition = Vector3.zero;

		confirmationPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		TweenScale.Begin(confirmationPanel, 0.2f, new Vector3(1, 1, 1));
	}

	void OnDestroy() {
		Destroy(confirmationPanel);
		SceneSystem.POPUP_COUNT--;
	}

	void yesHandler() {
		if(mode == CANCEL_BUILD) {
			GameObject structure = DragSystem.SELECTED;
			Status status = structure.GetComponent<Status>();
			// Only a structure whose completion time still lies ahead is cancelled; for a finished
			// build the panel simply closes.
			if(!TimeSystem.timeInPast(status.builtDateTime)) {
				Hashtable diff = new Hashtable();
				diff["object_id"] = status._id;
				SceneSystem.DATA.cancelConstruction(diff);
			}
		} else if(mode == CANCEL_RESEARCH) {
			SceneSystem.DATA.cancelResearch();
		} else if(mode == CANCEL_ELEMENT_GENERATION) {
			// As a build's, only while the refining time still lies ahead.
			if(SceneSystem.DATA.elementSystem.getGenerationState() == ElementGenerationState.Generating) {
				SceneSystem.DATA.cancelElementGeneration();
			}
		}

		Destroy(this);
	}

	void noHandler() {
		Destroy(this);
	}

}
