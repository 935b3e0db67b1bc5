/*
 * Shakes the world view by moving RotateView's focusOffset along an oscillating point for a
 * limited time, then setting it back to zero. Over shakeTime the amplitude interpolates from
 * startScale to endScale and the direction angle sweeps from startAngle to endAngle. Meanwhile a
 * cosine with period cycleTime swings the point back and forth along that direction. The two
 * public setters reset the counters with preset values, and Update then plays the shake out.
 */
using UnityEngine;

public class WorldShakable : MonoBehaviour 
{
	private GameObject shakeObject; 
	private RotateView rotateView;
	private Transform worldTransform; 
	private Transform parentTransform; 
	
	public float cycleTime = 0.1f;
	/// <summary>
	/// A value above zero advances the cycle by this fixed step each frame regardless of frame
	/// time; zero makes the cycle use Time.deltaTime.
	/// </summary>
	public float cycleDeltaTime = 0.02f;
	public float cycleTimeCounter;
	public float shakeTime = 0.2f;
	public float shakeTimeCounter;

	public float startScale = 0.01f;
	public float endScale;
	public float startAngle = 45f;
	public float endAngle = 135f;

	/// <summary>
	/// On destroy, the world's parent is restored and the focus offset is reset so the view does
	/// not stay displaced.
	/// </summary>
	void OnDestroy(){
		if( shakeObject != null){
			_removeShakeObject ();
		}
		if( rotateView != null){
			rotateView.focusOffset = Vector3.zero;// for effect turning
		}
	}

	void Update()
	{
		if( rotateView == null)
			rotateView = SceneSystem.WORLD.GetComponent<RotateView> ();

		// Counters advance only while a shake is running, so they stop once shakeTimeCounter
		// reaches shakeTime.
		if (shakeTimeCounter < shakeTime) {
			shakeTimeCounter+=Time.deltaTime;
			cycleTimeCounter+=cycleDeltaTime>0f?cycleDeltaTime:Time.deltaTime;
		}

		if( shakeTimeCounter < shakeTime)
		{
			// The offset is applied in viewport space around the point where the world origin
			// appears on the main camera, then converted back to a world point.
			Vector3 baseViewport = Camera.main.WorldToViewportPoint(Vector3.zero);
			Vector3 offsetViewport = getCurrentViewportOffset();
			Vector3 viewport = Camera.main.ViewportToWorldPoint( baseViewport + offsetViewport);
			if( shakeObject != null){
				shakeObject.transform.position = viewport;
			}
			if( rotateView == null){
				// world is missing!
			}else{
				rotateView.focusOffset = viewport;
			}
		}else if( rotateView != null)
		{
			// When no shake is running, the focus offset is cleared every frame.
			rotateView.focusOffset = Vector3.zero;
		}
	}

	private float getCurrentScale()
	{
		return startScale + (endScale - startScale) * (shakeTimeCounter / shakeTime);
	}

	private float getCurrentAngle()
	{
		return startAngle + (endAngle - startAngle) * (shakeTimeCounter / shakeTime);
	}

	private Vector3 getCurrentViewportOffset()
	{
		// With cycleTime 0.08 and cycleTimeCounter 0.02 the angle is 1.5π, so the cosine is 0 and
		// the offset is zero; at counter 0 the cosine is 1 and the offset reaches full scale.
		float angle = Mathf.PI*2f*(cycleTime - cycleTimeCounter)/cycleTime;
		float size = Mathf.Cos( angle) * getCurrentScale();


		// The sweep angle is in degrees; at 45 the x and y components are equal, and at 90 the
		// offset points purely along x.
		float rad = Mathf.PI / 180f * getCurrentAngle ();
		float ox = Mathf.Sin (rad);
		float oy = Mathf.Cos (rad);

		Vector3 ret = new Vector3 (size * ox, size * oy, 0);

		return ret;
	}

	/*
	 * NOTE
	 * replaced to explosion motion shake
	 */
	public void setExplosionShake()
	{
		bool isCurrentAngle = false;
		float shakeCurrentAngle = 0f;

		// A running shake whose amplitude is still above 0.003 is left untouched; for a running
		// explosion shake (0.006 down to 0.001 over 0.5 s) that covers its first 0.3 s.
		if (shakeTimeCounter < shakeTime) {
			if( 0.003f < getCurrentScale())
				return;

			isCurrentAngle = true;
			shakeCurrentAngle = getCurrentAngle();

		}

		// The phase is kept only when continuing a shake already on the 0.08 cycle; otherwise the
		// cycle restarts, and cycleDeltaTime 0 makes it follow real frame time.
		if( !isCurrentAngle || cycleTime != 0.08f){
			cycleTimeCounter = 0 ;
			cycleTime = 0.08f;
			cycleDeltaTime = 0;
		}


		shakeTime = 0.5f;
		shakeTimeCounter = 0;

		startScale = 0.006f;
		endScale = 0.001f;
		// Continuing a shake starts the new 90-degree sweep from its current direction.
		if( isCurrentAngle == false )
			startAngle = 45;
		else
			startAngle = shakeCurrentAngle;
		endAngle = startAngle + 90;
	}

	/*
	 * NOTE
	 * explosion motion shake
	 */
	public void setSpaceStationExplosionShake()
	{
		// Restarts regardless of any shake in progress, unlike setExplosionShake, and runs four
		// times as long with a larger starting amplitude.
		cycleTimeCounter = 0 ;
		cycleTime = 0.08f;
		cycleDeltaTime = 0;

		shakeTime = 2f;
		shakeTimeCounter = 0;

		startScale = 0.01f;
		endScale = 0.001f;

		startAngle = 45;
		endAngle = 135;
	}

	/// <summary>
	/// Reparents the world under a new object placed at the world's old parent with an identity
	/// transform, so moving that object moves the whole world.
	/// </summary>
	private void _insertShakeObject()
	{
		worldTransform = SceneSystem.WORLD.transform;
		parentTransform = SceneSystem.WORLD.transform.parent;
		
		shakeObject = new GameObject();
		shakeObject.name = "GameObject (World Shake)";
		shakeObject.transform.parent = parentTransform;
		shakeObject.transform.localPosition = Vector3.zero;
		shakeObject.transform.localRotation = Quaternion.identity;
		shakeObject.transform.localScale = Vector3.one;
		worldTransform.parent = shakeObject.transform;
	}

	private void _removeShakeObject()
	{
		// The world's original parent is restored before the wrapper is destroyed, so the world is
		// not destroyed along with it.
		if (worldTransform != null)
			worldTransform.parent = parentTransform;
		
		if (shakeObject != null)
		{
			Destroy(shakeObject);
			shakeObject = null;
		}
		
		parentTransform = null;
		worldTransform = null;
	}
}
