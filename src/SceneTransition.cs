/*
 * Drives a timed fade value between 0 and maxLimit and raises events when a fade starts, turns
 * back and ends, while static helpers manage one shared loading panel over the UI. Each frame
 * Update clamps the fade, steps it toward the end set by direction and calls checkEnd at the
 * limit, but holds there while the loading panel is mid-fade. play runs one leg; playAndReturn
 * runs a leg, fires FADE_RETURN_EVENT, reverses and runs back. wipeIn and wipeOut show and remove
 * the panel, and getWipeState reads its alpha.
 */
using UnityEngine;

public class SceneTransition : MonoBehaviour
{
	public delegate void EventHandler();
	private static Object wipePrefab = null;
	public enum WipeState{EMPTY, FADING, OVERLAPPED};

	public event EventHandler FADE_BEGAN_EVENT;
	public event EventHandler FADE_ENDED_EVENT;
	public event EventHandler FADE_RETURN_EVENT;
	
	/// <summary>
	/// Seconds a full 0-to-1 leg takes; each frame moves the fade by Clamp01(deltaTime / duration),
	/// so at 1 s and 50 fps the step is 0.02.
	/// </summary>
	public float _duration = 1.0f;
	public float _currentFade = 1.0f;
	public int _direction = 1; // 1 fades up, 0 fades down
	public float _maxLimit = 1.0f;
	public int _baseColour = 0;
	public bool _selfDestruct = false;
	
	public bool isPlaying = false;
	private bool returnFade = false;
	
	public Texture2D texture;
	
	public bool didFireReturn = false;
	
	static GameObject wipe;
	
	static int wipeCount;
	
	// Properties for vars
	public float duration
	{
		set
		{
			_duration = value;
		}
		
		get
		{
			return _duration;
		}
	}

	public int baseColour
	{
		set
		{
			_baseColour = value;
		}
		
		get
		{
			return _baseColour;
		}
	}
	
	public float currentFade
	{
		set
		{
			_currentFade = value;
		}
		
		get
		{
			return _currentFade;
		}
	}
	
	public int direction
	{
		set
		{
			_direction = value;
		}
		
		get
		{
			return _direction;
		}
	}
	
	public float maxLimit
	{
		set
		{
			_maxLimit = value;
		}
		
		get
		{
			return _maxLimit;
		}
	}	
	
	public bool selfDestruct
	{
		set
		{
			_selfDestruct = value;
		}
		
		get
		{
			return _selfDestruct;
		}
	}	
	
	void Awake()
	{		
	}
		
	void Update()
	{
		// Check fade range
		if(currentFade > maxLimit)
		{
			currentFade = maxLimit; 
		}
		
		if(currentFade < 0)
		{
			currentFade = 0;
		}
		
		// Check base colour range
		if(baseColour > 1)
		{
			baseColour = 1;
		}
		
		if(baseColour < 0)
		{
			baseColour = 0;	
		}
		
		// Update if playing
		if(isPlaying)
		{
			// Check direction 0 = down, 1 = up
			if(direction == 0)
			{
				if(currentFade > 0)
				{
					currentFade -= Mathf.Clamp01(Time.deltaTime / duration);	
				}
				else
				{
					// Returning here keeps isPlaying set, so the end is retried next frame once
					// the loading panel is fully shown or gone.
					if(getWipeState() == WipeState.FADING){
						return;
					}
					currentFade = 0;
					checkEnd();
				}
			}
						
			// Only 0 and 1 move the fade; any other direction leaves it unchanged while isPlaying
			// stays true.
			if(direction == 1)
			{
				if(currentFade < maxLimit)
				{
					currentFade += Mathf.Clamp01(Time.deltaTime / duration);
				}
				else
				{
					if(getWipeState() == WipeState.FADING){
						return;
					}
					currentFade = maxLimit;
					checkEnd();
				}
			}
		}
		
		if(getWipeState() != WipeState.EMPTY){
			return;
		}
	}
	
	public void play()
	{
		isPlaying = true;
		
		if(FADE_BEGAN_EVENT != null)
			FADE_BEGAN_EVENT();		
	}
	
	public void playAndReturn()
	{
		returnFade = true;
		isPlaying = true;
		didFireReturn = false;
	
		if(FADE_BEGAN_EVENT != null)
			FADE_BEGAN_EVENT();					
	}
	
	/// <summary>
	/// On a return fade the first arrival flips direction and keeps playing; returnFade is then
	/// cleared, so the second arrival takes the else branch and raises FADE_ENDED_EVENT.
	/// Destroy(this) removes only this component, not its GameObject.
	/// </summary>
	void checkEnd()
	{
		isPlaying = false;
		
		if(returnFade)
		{
			if(!didFireReturn)
			{	
				if(FADE_RETURN_EVENT != null)
					FADE_RETURN_EVENT();		
				
				if(direction == 0)
					direction = 1;	
				else
					direction = 0;
				
				returnFade = false;
				isPlaying = true;
				didFireReturn = true;
			}
		}
		else
		{
			if(FADE_ENDED_EVENT != null)
				FADE_ENDED_EVENT();		
			
			if(selfDestruct){
				Destroy(this);
			}
		}
	}
		
	public static void wipeIn()
	{
		// Only one panel exists at a time; a call while it is alive does nothing.
		if(wipe != null){
			return;
		}
		
		wipeCount++;
		if(wipePrefab == null){
			wipePrefab = Resources.Load("Prefabs/ui/Panel (loading)");
		}
		wipe = (GameObject)Instantiate(wipePrefab);
		wipe.name = "Panel (loading)";
		
		Transform field = wipe.transform;
		field.localPosition = Vector3.zero;
		field.localScale = Vector3.one;
		field.rotation = Quaternion.identity;
		field.SetParent(GameObject.Find("UI").transform, false);

		UIPanel panel = wipe.GetComponent<UIPanel>();
		panel.alpha = 0f;
	 
		wipe.AddComponent<TweenAlpha>();
		float fadeTime = 0.33f;
		TweenAlpha.Begin(wipe, fadeTime, 1f);
	}
	
	public static void wipeOut()
	{
		wipeCount--;
		if(wipe != null){
			float fadeTime = 0.33f;
			TweenAlpha.Begin(wipe, fadeTime, 0f);
			Destroy(wipe, fadeTime);
			// The reference is dropped at once while the panel fades out over 0.33 s, so
			// getWipeState already reports EMPTY during that fade and a new wipeIn can start
			// immediately.
			wipe = null;
		}
	}
	
	/// <summary>
	/// Alpha of 1 or more is OVERLAPPED and anything above 0 is FADING; no panel, or alpha 0, is
	/// EMPTY.
	/// </summary>
	public static WipeState getWipeState()
	{
		if(wipe != null){
			
			UIPanel panel = wipe.GetComponent<UIPanel>();
			if(panel.alpha >= 1.0f){
				return WipeState.OVERLAPPED;
			}
			else if(panel.alpha > 0f){
				return WipeState.FADING;
			}
		}
		
		return WipeState.EMPTY;
	}
}
