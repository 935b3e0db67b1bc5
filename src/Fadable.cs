/*
 * Draws a full-screen texture tinted black or white, with its alpha moved between 0 and maxLimit
 * over duration seconds. Calling play or playAndReturn starts the fade in OnGUI, and reaching a
 * bound calls checkEnd. checkEnd either reverses direction once for a return trip, or raises
 * FADE_END_EVENT and can remove the component.
 */
using UnityEngine;

public class Fadable : MonoBehaviour {
	
	public delegate void EventHandler();
	public event EventHandler FADE_END_EVENT;
	
	const string TEXTURE_PATH = "UITextures/misc/";
	const string TEXTURE_NAME = "whiteOut";
	
	public float _duration 		= 1f;
	public float _currentFade 	= 1f;
	
	public const int DIRECTION_OUT = 0;
	public const int DIRECTION_IN = 1;
	public int _direction = DIRECTION_IN;
	
	public int _baseColour;
	public float _maxLimit = 1;
	
	public bool _selfDestruct = false;
	
	public bool isPlaying = false;
	
	private bool returnFade = false;
	
	private Texture2D texture;
	
	void Awake() {
		texture = Resources.Load(TEXTURE_PATH + TEXTURE_NAME) as Texture2D;
		if(texture == null) {
			Debug.LogWarning("(FlashEffect) : Texture not found");
		}
	}
	
	void OnGUI() {
		if(!texture) {
			return;
		}
		
		// Public fields can be set to any value, so they are clamped before each use: currentFade
		// to 0..maxLimit, and baseColour to 0 or 1.
		if(currentFade > maxLimit) {
			currentFade = maxLimit;
		}
		
		if(currentFade < 0) {
			currentFade = 0;
		}
		
		if(baseColour > 1) {
			baseColour = 1;
		}
		if(baseColour < 0) {
			baseColour = 0;
		}
		
		// Stepping only on Repaint advances the fade once per frame, not once per GUI event.
		if(isPlaying && Event.current.type == EventType.Repaint) {
			if(direction == DIRECTION_OUT) {
				if(currentFade > 0) {
					// For example, duration 2 and deltaTime 0.02 give a step of 0.01. A duration
					// of 0 makes the step 1.
					currentFade -= Mathf.Clamp01(Time.deltaTime/duration);
				} else {
					// The end is detected one frame after the bound is reached, once the clamp
					// above has pinned the value.
					currentFade = 0;
					checkEnd();
				}
			}
			
			if(direction == DIRECTION_IN) {
				if(currentFade < maxLimit) {
					currentFade += Mathf.Clamp01(Time.deltaTime/duration);
				} else {
					currentFade = maxLimit;
					checkEnd();
				}
			}
		}
		
		// Drawn on every call, even when not playing, so the overlay keeps its last alpha.
		GUI.color = new Color(baseColour,baseColour,baseColour,currentFade);
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height),texture,ScaleMode.StretchToFill,true); 
	}
	
	public float duration {
		get {
			return _duration;
		}
		set {
			_duration = value;
		}
	}
	
	public int baseColour {
		get {
			return _baseColour;
		}
		set {
			_baseColour = value;
		}
	}
	
	public float currentFade {
		get {
			return _currentFade;
		}
		set {
			_currentFade = value;
		}
	}
	
	public int direction {
		get {
			return _direction;
		}
		set {
			_direction = value;
		}
	}
	
	public float maxLimit {
		get {
			return _maxLimit;
		}
		set {
			_maxLimit = value;
		}
	}
	
	public bool selfDestruct {
		get {
			return _selfDestruct;
		}
		set {
			_selfDestruct = value;
		}
	}
	
	public void play() {
		isPlaying = true;
	}
	
	public void playAndReturn() {
		returnFade = true;
		isPlaying = true;
	}
	
	private void checkEnd() {
		isPlaying = false;
		
		// A return trip flips direction and keeps playing, so the event fires only after the
		// second leg.
		if(returnFade) {
			if(direction == DIRECTION_OUT) {
				direction = DIRECTION_IN;
			} else {
				direction = DIRECTION_OUT;
			}
			returnFade = false;
			isPlaying = true;
		} else {
			if(FADE_END_EVENT != null) {
				FADE_END_EVENT();
			}
			if(selfDestruct) {
				// Removes only this component, not its GameObject.
				Destroy(this);
			}
		}
	}
}
