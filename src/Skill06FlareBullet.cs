/*
 * Draws a flare line whose head (point 0) moves towards targetLocalPosition. Its tail (point 1)
 * starts from the spawn position and begins following after 0.3 seconds. When time reaches
 * duration, the flare stops its particles and is destroyed a second later. time and duration are
 * public and meant to be set from outside.
 */
using UnityEngine;

public class Skill06FlareBullet : MonoBehaviour {
	
	public Vector3 targetLocalPosition = Vector3.zero;

	public float time;
	
	public float duration;

	public bool stoped;

	/// <summary>
	/// Position of the line tail, kept apart from the transform, which carries the head.
	/// </summary>
	public Vector3 localPosition = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		base.GetComponent<LineRenderer>().SetPosition(0, SceneSystem.localToWorldPosition( base.transform.localPosition ));
		base.GetComponent<LineRenderer>().SetPosition(1, SceneSystem.localToWorldPosition( base.transform.localPosition ));
        // The tail starts where the object is when Start runs.
        localPosition = base.transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		float startTime = time;
        
		time += Time.deltaTime;

		// stoped ensures the stop and destroy happen once. Movement still continues for the
		// remaining second.
		if( stoped == false && duration <= time ){
			base.GetComponent<EffectControllable>().stopParticles();
			stoped = true;
			SceneSystem.ASSET.Destroy( this.gameObject, 1.0f );
			return ;
		}
		
		Vector3 direction = targetLocalPosition - base.transform.localPosition;
		
		// Each frame the head moves 3·distance·deltaTime along the direction. At 30 frames per
		// second that closes about 10% of the remaining gap, so it slows as it nears the target.
		float factor = direction.magnitude * 3.0f * (time - startTime);
		
		base.transform.localPosition += direction.normalized * factor;
		
		base.GetComponent<LineRenderer>().SetPosition(0, SceneSystem.localToWorldPosition( base.transform.localPosition ));
		
		
		// The tail follows by the same rule, but only after 0.3 seconds, so the line first
		// stretches out and then shrinks.
		if( 0.3f < time )
		{
			Vector3 direction1 = targetLocalPosition - localPosition;
			
			float factor1 = direction1.magnitude * 3.0f * (time - startTime);
			
			localPosition += direction1.normalized * factor1;
			
			base.GetComponent<LineRenderer>().SetPosition(1, SceneSystem.localToWorldPosition( localPosition ));
		}

	}
}
