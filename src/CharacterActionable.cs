using UnityEngine;

/// <summary>
/// A story character speaking a few lines in a panel over the interface. After delay seconds the
/// first line shows; a tap, or MESSAGE_TIME seconds, moves to the next. After the last line a
/// running tutorial moves on one phase and the character removes itself, firing DESTROY_EVENT.
/// character picks who speaks (0 guide, 1 boss, 2 noise), face the expression; the interface is
/// blocked meanwhile unless nonBlocking.
/// </summary>
public class CharacterActionable : MonoBehaviour {
	public delegate void EventHandler();
	public event EventHandler DESTROY_EVENT;

	public const string PREFAB_NAME = "Prefabs/tutorial/Panel (character)";
	public const float MESSAGE_TIME = 5.0f;

	public string[] messages;
	public int character;
	public int face;
	public float delay;
	public bool nonBlocking;

	private int index = -1;
	private float time;
	private GameObject panel;
	private UILabel label;

	public static CharacterActionable addCharacterMessagesWithDelay(string message, int character = 0, int face = 0, float delay = 0.0f, GameObject parent = null, bool nonBlocking = false) {
		return addCharacterMessagesWithDelay(new string[] { message }, character, face, delay, parent, nonBlocking);
	}

	public static CharacterActionable addCharacterMessagesWithDelay(string[] messages, int character = 0, int face = 0, float delay = 0.0f, GameObject parent = null, bool nonBlocking = false) {
		GameObject go = new GameObject("GameObject (character)");
		go.transform.parent = (parent != null ? parent : GameObject.Find("UI")).transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		CharacterActionable characterActionable = go.AddComponent<CharacterActionable>();
		characterActionable.messages = messages;
		characterActionable.character = character;
		characterActionable.face = face;
		characterActionable.delay = delay;
		characterActionable.nonBlocking = nonBlocking;
		return characterActionable;
	}

	void Update() {
		time += Time.deltaTime;
		if (index < 0) {
			if (time < delay) {
				return;
			}
			showPanel();
			showMessage(0);
			return;
		}
		if ((Input.GetMouseButtonUp(0) && !Inputs.didMove) || time >= MESSAGE_TIME) {
			if (index + 1 < messages.Length) {
				showMessage(index + 1);
			} else {
				AdvancedTutorialSystem.incrementPhase();
				Destroy(gameObject);
			}
		}
	}

	void OnDestroy() {
		if (index >= 0 && !nonBlocking) {
			UISystem.popBlockingUI();
		}
		if (DESTROY_EVENT != null) {
			DESTROY_EVENT();
		}
	}

	private void showPanel() {
		panel = (GameObject)Instantiate(Resources.Load(PREFAB_NAME));
		panel.transform.parent = transform;
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		panel.name = "Panel (character)";
		label = panel.GetComponentInChildren<UILabel>();
		if (!nonBlocking) {
			UISystem.pushBlockingUI();
		}
	}

	private void showMessage(int i) {
		index = i;
		time = 0;
		if (label != null) {
			label.text = messages[i];
		}
	}
}
