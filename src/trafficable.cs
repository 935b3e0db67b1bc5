/*
 * Moves an object back and forth along one of two fixed lanes. Each row of traffic holds a forward
 * start and end, then a reverse start and end on a parallel track three units over. Lane,
 * direction and starting progress are picked randomly in Awake, and each pass ends by jumping to
 * the start of the opposite direction.
 */
using UnityEngine;

public class trafficable : MonoBehaviour 
{
	public Vector3[,] traffic = new Vector3[,]{{new Vector3(-70,-60,200), 		new Vector3(-70,-60,-200), 	new Vector3(-67,-60,-200), 	new Vector3(-67,-60,200)},
		{new Vector3(150,15,-40), 	new Vector3(-150,15,-40),	new Vector3(-150,15,-37), 	new Vector3(150,15,-37)}};
	private int randomType;

	private float tweenTimer = 0;
	public float tweenDuration = 12;
	private Vector3 from = Vector3.zero;
	private Vector3 to = Vector3.zero;

	private bool isFoward = true;

	void Awake()
	{
		// Random.Range with integers excludes the maximum, so both picks are 0 or 1.
		randomType = Random.Range(0, 2); 
		if (Random.Range(0,2) == 0) {
			setTrafficForward();
		} else {
			isFoward = false;
			setTrafficReverse();
		}
		tweenTimer = Random.Range(0,tweenDuration);
	}

	void Update()
	{
		tweenPosition();
	}

	void tweenPosition()
	{
		tweenTimer+=Time.deltaTime;
		// Lerp clamps progress to 1; at the default 12 s, lane 0's 400-unit run moves about 33
		// units per second.
		transform.position = Vector3.Lerp (from, to, tweenTimer/tweenDuration);
		if (tweenTimer > tweenDuration) {
			tweenTimer = 0;
			flip();
		}
	}

	void flip()
	{
		if (isFoward) {
			setTrafficReverse();
		} else {
			setTrafficForward();
		}
	}

	void setTrafficForward()
	{
		isFoward = true;
		// Every flip places the object at the start of its path and turns it to face the end.
		transform.position = from = traffic [randomType, 0];
		to = traffic [randomType, 1];
		transform.LookAt (to);
	}

	void setTrafficReverse()
	{
		isFoward = false;
		transform.position = from = traffic [randomType, 2];
		to = traffic [randomType, 3];
		transform.LookAt (to);
	}
	
}
