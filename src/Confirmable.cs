/*
 * Shows one yes/no confirmation panel and, on yes, sends a named message to a target object. Awake
 * builds the panel from a prefab under the UI object and wires both buttons. The caller then fills
 * the texts through setConfirmation. Either button ends in Destroy(this), whose OnDestroy unhooks
 * the handlers, removes the panel and balances the popup counter. Only one panel with this name is
 * built at a time.
 */
using UnityEngine;
using System.Collections;

public class Confirmable : MonoBehaviour {

	public string title = "";
	public string message = "";
	public GameObject target;
	public string method;
	public Hashtable parameters;

	GameObject confirmationPanel;

	void Awake() {
		// Counted before the duplicate check, because the early Destroy(this) still runs
		// OnDestroy, which decrements, so the count stays balanced.
		SceneSystem.POPUP_COUNT++;

		// An open panel means another prompt is active, so this component removes itself without
		// building a second one and leaves confirmationPanel null.
		if(GameObject.Find("Panel (confirmation)") != null) {
			Destroy(this);
			return;
		}

		confirmationPanel = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (confirmation)"));
		confirmationPanel.transform.parent = GameObject.Find("UI").transform;
		confirmationPanel.transform.localPosition = Vector3.zero;
		confirmationPanel.transform.localScale = Vector3.one;
		confirmationPanel.name = "Panel (confirmation)";

		confirmationPanel.transform.FindChild("Button (yes)").gameObject.AddComponent<Clickable>().CLICK_EVENT += yesHandler;
		confirmationPanel.transform.FindChild("Button (no)").gameObject.AddComponent<Clickable>().CLICK_EVENT += noHandler;
		
		// Awake runs during AddComponent, before any setConfirmation call, so these labels usually
		// get the field defaults and are rewritten later.
		confirmationPanel.transform.FindChild("GameObject (title)/Label (title)").GetComponent<UILabel>().text = title;
		confirmationPanel.transform.FindChild("Label (message)").GetComponent<UILabel>().text = message;

		// Starts at 1% size and tweens to full size over 0.2 seconds, giving a pop-in.
		confirmationPanel.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		TweenScale.Begin(confirmationPanel, 0.2f, new Vector3(1, 1, 1));
	}

	void OnDestroy() {
		if(confirmationPanel != null) {
			confirmationPanel.transform.FindChild("Button (yes)").gameObject.GetComponent<Clickable>().CLICK_EVENT -= yesHandler;
			confirmationPanel.transform.FindChild("Button (no)").gameObject.GetComponent<Clickable>().CLICK_EVENT -= noHandler;
			Destroy(confirmationPanel);
		}
		SceneSystem.POPUP_COUNT--;
	}

	void yesHandler(GameObject e) {
		// With parameters set, the target method receives the Hashtable as its one argument;
		// otherwise it is called with none.
		if(parameters != null) {
			target.SendMessage(this.method, parameters);
		} else {
			target.SendMessage(this.method);
		}
		Destroy(this);
	}

	void noHandler(GameObject e) {
		Destroy(this);
	}

	public void setConfirmation(GameObject target, string method, string title, string message) {
		this.target = target;
		this.method = method;
		this.title = title;
		this.message = message;
		if(confirmationPanel != null) {
			confirmationPanel.transform.FindChild("GameObject (title)/Label (title)").GetComponent<UILabel>().text = title;
			confirmationPanel.transform.FindChild("Label (message)").GetComponent<UILabel>().text = message;
		}
	}

	public void refresh() {
		this.setConfirmation(target, method, title, message);
	}

	public void updateDisplay(string sprite, string text, string subIconSprite = "") {
		UILabel label = confirmationPanel.transform.FindChild("Button (yes)/Label (aux)").gameObject.GetComponent<UILabel>();
		label.text = text;
		GameObject button = confirmationPanel.transform.FindChild("Button (yes)").gameObject;
		// An empty icon name removes the icon child and centres the label on the button instead.
		if(string.IsNullOrEmpty(subIconSprite)) {
			Destroy(button.transform.FindChild("Sprite").gameObject);
			label.alignment = NGUIText.Alignment.Center;
			label.pivot = UIWidget.Pivot.Center;
			label.transform.localPosition = Vector3.zero;
		} else {
			button.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = subIconSprite;
		}
		button.GetComponent<UISprite>().spriteName = sprite;
		// Setting normalSprite as well keeps the new sprite when the button returns to its idle
		// state.
		button.GetComponent<UIButton>().normalSprite = sprite;
	}
}
