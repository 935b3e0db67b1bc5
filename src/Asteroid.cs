using UnityEngine;

public class Asteroid : MonoBehaviour
{
	public float moveSpeedX = 0.1f;
	public float moveSpeedY = 0.1f;
	public float moveSpeedZ = 0.1f;

	public float rotationX = 0.1f;
	public float rotationY = 0.3f;
	public float rotationZ = 0.01f;

	public const int RADIUS = 200;

	public bool checkDistance;

	private Vector3 pos;
	private Vector3 rotate;
	private Transform mTransform;

	private static Vector3 zero = Vector3.zero;

	void Awake ()
	{
		mTransform = transform;
	}

	// Update is called once per frame
	void Update ()
	{
		float delta = Time.deltaTime;

		pos = mTransform.localPosition;
		rotate = mTransform.localEulerAngles;

		// Movement is frame-rate independent: units per second scaled by deltaTime.
		pos.x += moveSpeedX * delta;
		pos.y += moveSpeedY * delta;
		pos.z += moveSpeedZ * delta;

		rotate.x += rotationX * delta;
		rotate.y += rotationY * delta;
		rotate.z += rotationZ * delta;

		mTransform.localPosition = pos;
		mTransform.localEulerAngles = rotate;

		if (checkDistance)
		{

			// Distance from the parent's origin, since pos is a local position.
			float dis = Vector3.Distance(pos, zero);

			if (dis > RADIUS && pos.x * moveSpeedX + pos.y * moveSpeedY + pos.z * moveSpeedZ > 0)
			{

				// All three speeds flip together, reversing direction, only while the asteroid
				// is still heading outward, so it keeps heading back while outside.
				moveSpeedX *= -1;
				moveSpeedY *= -1;
				moveSpeedZ *= -1;
			}
		}
	}
}
