/*
 * Tracks the primary mouse button or touch and publishes the results through static fields for
 * other scripts to read. Each press and release first casts a ray through the UI camera, and casts
 * through the main camera only when that finds nothing, so UI hits take priority. While the button
 * is held, the hits are refreshed every frame and the gesture is classed as a move or a tap. reset
 * clears the recorded hits and re-enables input.
 */
using UnityEngine;

public class Inputs : MonoBehaviour {
	public const int INPUT_ENABLED 	= 0;
	public const int INPUT_DISABLED = 1;
	public const int MODE_NORMAL = INPUT_ENABLED;
	// A lesson's mode: the press and its hits are still recorded for the lesson, which handles the tap
	// itself; the world's own handling of it (selection, drag) is held back.
	public const int MODE_DISABLE = 2;
	
	
	public static bool mouseDown = false;
	public static Vector3 origin = Vector3.zero;
	
	public static Vector3 initialOrigin = Vector3.zero;
	public static Vector3 initialDown = Vector3.zero;
	public static bool isTouchingUI = false;
	
	public static bool didMove = false;
	public static bool didTap  = false;
	
	public static GameObject gameObject = null;
	public static RaycastHit[] hits = null;
	public static RaycastHit[] downHits = null;
	public static RaycastHit[] upHits = null;
	public static RaycastHit[] downHits2D = null;
	public static RaycastHit[] upHits2D = null;
	public static RaycastHit[] hits2D = null;
		
	public static int MODE = INPUT_ENABLED;
	
	private Camera camera2D;
	
	// Use this for initialization
	void Start () {		
		camera2D = GameObject.Find("UI").GetComponent<Camera>();
		gameObject = this.transform.gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		// Only INPUT_DISABLED stops processing here; MODE_DISABLE still runs every step below.
		if ( MODE == INPUT_DISABLED )
			return;

		if (Input.GetMouseButtonDown (0)) {
			mouseDown = true;
			// origin still holds the ray start from the last world cast, so this keeps the
			// previous frame's camera origin.
			initialOrigin = origin;
			initialDown = Input.mousePosition;

			upHits2D = null;
			downHits2D = null;
			

			isTouchingUI = false;
			get2DHits();
			
			
			downHits2D = hits2D;

			didMove = false;
			
			if (hits2D.Length <= 0) {
				getHits();
				downHits = hits;
			} 
			
			
		} else if (Input.GetMouseButtonUp (0)) {
			mouseDown = false;
			hits = null;
			isTouchingUI = false;
			

			get2DHits();
			
			upHits2D = hits2D;

			if (upHits2D != null && upHits2D.Length <= 0) {
				getHits ();
				upHits = hits;
			}
			

		}
			
		
		if (mouseDown) {
			// downHits is null before any world cast and also after a UI hit has cleared it, so in
			// both cases the world ray is re-cast each frame.
			if (downHits == null || downHits.Length > 0) {		
				getHits ();
			} else if (downHits.Length <= 0) {
				get2DHits ();
				hits = null;
			}
			
			// The distance is in screen pixels from the press point. For example, 12 px sets
			// didMove, while 8 px, or exactly 10, keeps it a tap.
			if (Vector3.Distance(initialDown, Input.mousePosition) > 10)
			{
				didMove = true;
				didTap = false;
			}
			else
			{
				didMove = false;
				didTap = true;
			}
		}
	}
	
	/// <summary>
	/// Sorts in ascending order of distance, so index 0 is always the nearest hit after sorting.
	/// </summary>
	private static int compareByDistance(RaycastHit x, RaycastHit y)
	{
		if(y.distance < x.distance)
			return 1;
		else if (y.distance == x.distance)
			return 0;
		else 
			return -1;
	}
		
	
	
	private void getHits()
	{	
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		hits = Physics.RaycastAll(ray,1000);
		
		// Saved so the next press can copy it into initialOrigin.
		origin = ray.origin;

		if(0 != hits.Length)
		{
			System.Array.Sort(hits, compareByDistance);
		} 
	}
	
	private void get2DHits() {
		if (camera2D != null) {
			Ray ray = camera2D.ScreenPointToRay (Input.mousePosition);

			// In Unity's layer-mask encoding, 256 selects layer 8 only; the ray is limited to 100
			// units.
			hits2D = Physics.RaycastAll (ray, 100, 256);

			if (0 != hits2D.Length) {
				System.Array.Sort (hits2D, compareByDistance);
				isTouchingUI = true;

				// Clearing the world arrays lets readers treat a null array as "UI took this
				// input."
				upHits = null;
				downHits = null;
				hits = null;
			}
		}
	}
	
	/// <summary>
	/// Expects hits, downHits and upHits all to be non-null.
	/// </summary>
	public static void sortHits()
	{	
		System.Array.Sort(hits, compareByDistance);
		System.Array.Sort(downHits, compareByDistance);
		System.Array.Sort(upHits, compareByDistance);
	}
	
	/// <summary>
	/// Each element is reset to its default value, but the arrays keep their lengths.
	/// </summary>
	public static void reset()
	{
		if (hits != null)
			System.Array.Clear(hits, 0, hits.Length);
		
		if (downHits != null)
			System.Array.Clear(downHits, 0, downHits.Length);
		
		if (upHits != null)	
			System.Array.Clear(upHits, 0, upHits.Length);

		if (downHits2D != null)	
			System.Array.Clear(downHits2D, 0, downHits2D.Length);

		if (upHits2D != null)	
			System.Array.Clear(upHits2D, 0, upHits2D.Length);

		if (hits2D != null)	
			System.Array.Clear(hits2D, 0, hits2D.Length);
		
		MODE = INPUT_ENABLED;
		
		isTouchingUI = false;
	}
}
