/*
 * Stretches this object's MeshEditable x and z scale according to how fast the transform moves.
 * The scale grows while the object moves and shrinks when it stands still, clamped to 0 to
 * maxMeshScale. The previous position is stored through SceneSystem's world-to-local conversion
 * and converted back before each distance check.
 */
using UnityEngine;

public class BulletScalable : MonoBehaviour
{
	public const float EPSILON = 0.01f;

	private Vector3 prevPosition = Vector3.zero;

	public float maxMeshScale = 4f;

	private float speed;

	private float meshScale;

	/// <summary>
	/// Set on enable and start, so the next Update takes the current position as the previous one
	/// and sees no movement on that first frame.
	/// </summary>
	private bool dirty;

	private void OnEnable()
	{
		this.dirty = true;
	}

	private void Start()
	{
		this.dirty = true;
	}

	private void Update()
	{
		if (this.dirty)
		{
			this.dirty = false;
			this.prevPosition = SceneSystem.worldToLocalPosition(base.transform.position);
		}
		float num = Vector3.Distance(SceneSystem.localToWorldPosition(this.prevPosition), base.transform.position);
		// A move over 0.01 per frame counts as moving. speed holds the highest rate seen so far
		// and never drops, so the scale grows at that rate.
		if (0.01f < num)
		{
			this.speed = Mathf.Max(this.speed, num / Time.deltaTime);
			this.meshScale += this.speed * Time.deltaTime;
		}
		else
		{
			// A still object shrinks at no less than 50 units per second. With maxMeshScale 4 it
			// reaches zero in at most 0.08 s.
			float num2 = Mathf.Max(this.speed, 50f);
			this.meshScale -= num2 * Time.deltaTime;
		}
		this.meshScale = Mathf.Clamp(this.meshScale, 0f, this.maxMeshScale);
		MeshEditable component = base.GetComponent<MeshEditable>();
		if (component != null)
		{
			component.scale.x = this.meshScale;
			component.scale.z = this.meshScale;
		}
		this.prevPosition = SceneSystem.worldToLocalPosition(base.transform.position);
	}
}
