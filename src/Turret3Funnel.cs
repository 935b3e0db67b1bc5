/*
 * Moves a launched turret pod sideways in step with its height and fires from it after 0.6
 * seconds. Start stores the start point and the midpoint toward the target. Update sets x and z to
 * the fraction of that path given by how far y has risen above the start, divided by 6, and faces
 * the pod along its latest move. Once 0.6 seconds have passed it calls weapon.fire, if the weapon
 * and target remain, and puts the bomb at the pod before destroying the pod.
 */
using UnityEngine;

public class Turret3Funnel : MonoBehaviour {
	public Weapon weapon;
	public GameObject target;

	private const float HEIGHT = 6f;

	private float time;
	
	private Vector3 startPosition = Vector3.zero;
	private Vector3 targetPosition = Vector3.zero;
	private Vector3 prevPosition = Vector3.zero;

	private void Start(){
        this.startPosition = this.transform.localPosition;
        this.targetPosition = (this.transform.localPosition + this.target.transform.localPosition) / 2f;
		
        this.transform.localRotation = Quaternion.LookRotation(Vector3.Normalize(this.target.transform.localPosition - this.transform.localPosition));
        this.prevPosition = this.transform.localPosition;
	}
	
	private void Update(){
		// Example: a rise of 3 units gives 0.5, so x and z sit halfway to the midpoint, a quarter
		// of the way to the target.
		float y = (this.transform.localPosition.y - this.startPosition.y) / 6f;
		Vector3 newPosition = this.startPosition + (this.targetPosition - this.startPosition) * y;
		Vector3 nowPosition = this.transform.localPosition;
		nowPosition.x = newPosition.x;
		nowPosition.z = newPosition.z;
		this.transform.localPosition = nowPosition;
		this.transform.localRotation = Quaternion.LookRotation(Vector3.Normalize(nowPosition - this.prevPosition));
		this.prevPosition = this.transform.localPosition;


		this.time += Time.deltaTime;
		if(0.6f < this.time){
			if(this.target != null && this.weapon != null){
				GameObject bomb = this.weapon.fire(this.target);
          	  	bomb.transform.position = this.transform.position;
			}

            Object.Destroy(this.gameObject);

            return;
		}
	}
}
