/*
 * Plays a build-site effect whose every piece is placed from a single clock, `time`, and from the
 * sizeX/sizeY/sizeZ footprint. Start sets the drone's hover height and lays everything out once,
 * and Update then advances the clock each frame and redoes the layout. While time runs, the drone
 * flies in and away, and the box pieces ride with it, drop to the ground and open out. After that
 * the light box, ring and particle emitters grow to the footprint. Assigning openBox skips the
 * clock ahead to the fully open layout. complete() hides the frame pieces, spawns finish effects
 * and makes the layout fade and flatten the light box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildEffectControl : MonoBehaviour
{
	/// <summary>
	/// Both lists must hold four entries, because complete() and _update index 0 to 3 directly. In
	/// _update, indices 0 to 3 go to the x/z corners (-,-), (-,+), (+,+) and (+,-), turned 0, 90,
	/// 180 and 270 degrees.
	/// </summary>
	public List<GameObject> topBox = new List<GameObject>(4);

	public List<GameObject> bottomBox = new List<GameObject>(4);

	public GameObject drone;

	public GameObject lightBox;

	public GameObject lightRing;

	public GameObject lightPoints;

	public GameObject lightHexs;

	public int sizeX = 2;

	public int sizeY = 2;

	public int sizeZ = 2;

	/// <summary>
	/// Start sets this to sizeY + 4, so a value set in the inspector is replaced.
	/// </summary>
	public float drone_y;

	/// <summary>
	/// Seconds since start, and the input to every curve in _update. All spreading and growth is
	/// finished at 1.2.
	/// </summary>
	public float time;

	private bool isComplete;

	/// <summary>
	/// The clock value when complete() ran, so the fade-out counts from that moment.
	/// </summary>
	private float completeTime;

	private float completeBoxAlpha;

	/// <summary>
	/// Any assignment, true or false, has the same effect. time 1.2 is where every SmoothStep in
	/// _update reaches its end value, so the box appears fully open at once.
	/// </summary>
	public bool openBox
	{
		set
		{
			this.time = 1.2f;
			this.drone.SetActive(false);
		}
	}

	/// <summary>
	/// With cancel true the finish sound is skipped, and every visual step still runs.
	/// </summary>
	public void complete(bool cancel = false)
	{
		if (!cancel)
		{
			SoundSystem.playSE(40, 1f);
		}
		this.isComplete = true;
		this.completeTime = this.time;
		this.topBox[0].SetActive(false);
		this.topBox[1].SetActive(false);
		this.topBox[2].SetActive(false);
		this.topBox[3].SetActive(false);
		this.bottomBox[0].SetActive(false);
		this.bottomBox[1].SetActive(false);
		this.bottomBox[2].SetActive(false);
		this.bottomBox[3].SetActive(false);
		this.lightRing.SetActive(false);
		this.lightPoints.SetActive(false);
		this.lightHexs.SetActive(false);
		// The current alpha is saved as the base for the fade in _update. The alpha animator is
		// then turned off so it cannot overwrite that fade each frame.
		this.completeBoxAlpha = this.lightBox.GetComponent<MeshEditable>().color.a;
		this.lightBox.GetComponent<MeshAlphaAnimationable>().enabled = false;
		UnityEngine.Object original = Resources.Load("Prefabs/effects/Home/Eff_Home_Build Complete1");
		// Four copies of the prefab are turned 0, 90, 180 and 270 degrees about the vertical axis
		// and scaled to the footprint. Each one is destroyed after 2 seconds.
		for (int i = 0; i < 4; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.AngleAxis(i * 90, Vector3.up);
			gameObject.transform.localScale = new Vector3(this.sizeX, this.sizeY, this.sizeZ);
			UnityEngine.Object.Destroy(gameObject, 2f);
		}
		// A single unrotated, unscaled prefab is spawned and removed after 4 seconds.
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/effects/Home/Eff_Home_Build complete"));
		gameObject2.transform.parent = base.transform;
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localRotation = Quaternion.identity;
		gameObject2.transform.localScale = Vector3.one;
		UnityEngine.Object.Destroy(gameObject2, 4f);
	}

	private void _update()
	{
		// A curve with one key returns that key's value at every time, so the drone's x is always
		// 0 and its y is always drone_y.
		AnimationCurve animationCurve = new AnimationCurve();
		animationCurve.AddKey(new Keyframe(0f, 0f));
		float num = animationCurve.Evaluate(this.time);
		animationCurve = new AnimationCurve();
		animationCurve.AddKey(new Keyframe(0f, this.drone_y));
		float num2 = animationCurve.Evaluate(this.time);
		// Depth goes from -10 at time 0 to 0 by 0.5, stays there until 0.6, then climbs to 200 by
		// 8 seconds. The drone comes in to the site, pauses, and flies off.
		animationCurve = new AnimationCurve();
		animationCurve.AddKey(new Keyframe(0f, -10f));
		animationCurve.AddKey(new Keyframe(0.5f, 0f));
		animationCurve.AddKey(new Keyframe(0.6f, 0f));
		animationCurve.AddKey(new Keyframe(8f, 200f));
		float num3 = animationCurve.Evaluate(this.time);
		this.drone.transform.localPosition = new Vector3(num, num2, num3);
		float num4;
		float num5;
		float num6;
		float num7;
		// Until 0.5 s the box centre follows the drone. After that it sits at x = z = 0 and eases
		// down from drone_y to sizeY between 0.5 and 0.9 s.
		if (this.time <= 0.5f)
		{
			num5 = num;
			num6 = num2;
			num7 = num3;
		}
		else
		{
			num5 = 0f;
			num6 = Mathf.SmoothStep(this.drone_y, this.sizeY, Mathf.InverseLerp(0.5f, 0.9f, this.time));
			num7 = 0f;
		}
		// Between 1.0 and 1.2 s the corner offsets spread from 0.4 to half the footprint. With
		// sizeY = 2, after 0.9 s num6 is 2, so the top offset eases to 2 − 2 = 0 and the top
		// pieces end at height 2, while the bottom offset −num6 puts the bottom pieces at height
		// 0.
		num = Mathf.SmoothStep(0.4f, this.sizeX / 2f, Mathf.InverseLerp(1f, 1.2f, this.time));
		num2 = Mathf.SmoothStep(0.4f, this.sizeY - num6, Mathf.InverseLerp(1f, 1.2f, this.time));
		num3 = Mathf.SmoothStep(0.4f, this.sizeZ / 2f, Mathf.InverseLerp(1f, 1.2f, this.time));
		this.topBox[0].transform.localPosition = new Vector3(num5 - num, num6 + num2, num7 - num3);
		this.topBox[1].transform.localPosition = new Vector3(num5 - num, num6 + num2, num7 + num3);
		this.topBox[2].transform.localPosition = new Vector3(num5 + num, num6 + num2, num7 + num3);
		this.topBox[3].transform.localPosition = new Vector3(num5 + num, num6 + num2, num7 - num3);
		// This stays at zero, so the pieces only get their fixed yaw per corner and no tilt.
		num4 = 0f;
		this.topBox[0].transform.localRotation = Quaternion.Euler(num4, 0f, -num4);
		this.topBox[1].transform.localRotation = Quaternion.Euler(num4, 90f, -num4);
		this.topBox[2].transform.localRotation = Quaternion.Euler(num4, 180f, -num4);
		this.topBox[3].transform.localRotation = Quaternion.Euler(num4, 270f, -num4);
		num = Mathf.SmoothStep(0.4f, this.sizeX / 2f, Mathf.InverseLerp(1f, 1.2f, this.time));
		num2 = Mathf.SmoothStep(-0.4f, 0f - num6, Mathf.InverseLerp(1f, 1.2f, this.time));
		num3 = Mathf.SmoothStep(0.4f, this.sizeZ / 2f, Mathf.InverseLerp(1f, 1.2f, this.time));
		this.bottomBox[0].transform.localPosition = new Vector3(num5 - num, num6 + num2, num7 - num3);
		this.bottomBox[1].transform.localPosition = new Vector3(num5 - num, num6 + num2, num7 + num3);
		this.bottomBox[2].transform.localPosition = new Vector3(num5 + num, num6 + num2, num7 + num3);
		this.bottomBox[3].transform.localPosition = new Vector3(num5 + num, num6 + num2, num7 - num3);
		this.bottomBox[0].transform.localRotation = Quaternion.Euler(-num4, 0f, num4);
		this.bottomBox[1].transform.localRotation = Quaternion.Euler(-num4, 90f, num4);
		this.bottomBox[2].transform.localRotation = Quaternion.Euler(-num4, 180f, num4);
		this.bottomBox[3].transform.localRotation = Quaternion.Euler(-num4, 270f, num4);
		// The light box rises from 0.4 below the centre to end 0.04 above the ground, since num6 +
		// 0.04 − num6 = 0.04.
		num2 = Mathf.SmoothStep(-0.4f, 0.04f - num6, Mathf.InverseLerp(1f, 1.2f, this.time));
		this.lightBox.transform.localPosition = new Vector3(num5, num6 + num2, num7);
		// The light box grows from 0.72 to the footprint minus 0.08 on each axis.
		num = Mathf.SmoothStep(0.72f, this.sizeX - 0.08f, Mathf.InverseLerp(1f, 1.2f, this.time));
		num2 = Mathf.SmoothStep(0.72f, this.sizeY - 0.08f, Mathf.InverseLerp(1f, 1.2f, this.time));
		num3 = Mathf.SmoothStep(0.72f, this.sizeZ - 0.08f, Mathf.InverseLerp(1f, 1.2f, this.time));
		// Once complete, the height shrinks to zero over 0.5 s and the alpha fades over 1 s. At
		// 0.25 s after completion the height factor is 0.5 and the alpha is 0.75 of the saved
		// value.
		if (this.isComplete)
		{
			num2 *= Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0f, 0.5f, this.time - this.completeTime));
			float num8 = Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0f, 1f, this.time - this.completeTime));
			this.lightBox.GetComponent<MeshEditable>().color.a = this.completeBoxAlpha * num8;
		}
		this.lightBox.GetComponent<MeshEditable>().scale = new Vector3(num, num2, num3);
		// The ring grows from 0 to twice the footprint, and its vertical motion amplitude grows
		// from 0 to sizeY.
		num = Mathf.SmoothStep(0f, 2 * this.sizeX, Mathf.InverseLerp(1f, 1.2f, this.time));
		num2 = Mathf.SmoothStep(0f, 2 * this.sizeY, Mathf.InverseLerp(1f, 1.2f, this.time));
		num3 = Mathf.SmoothStep(0f, 2 * this.sizeZ, Mathf.InverseLerp(1f, 1.2f, this.time));
		this.lightRing.GetComponent<MeshEditable>().scale = new Vector3(num, num2, num3);
		num2 = Mathf.SmoothStep(0f, this.sizeY, Mathf.InverseLerp(1f, 1.2f, this.time));
		this.lightRing.GetComponent<TransformAnimationable>().positionY.animationScale = num2;
		// Both emitters stay off until time reaches 1.0 s, which is when the box starts to open.
		if (this.time < 1f)
		{
			this.lightPoints.GetComponent<ParticleSystem>().enableEmission = false;
			this.lightHexs.GetComponent<ParticleSystem>().enableEmission = false;
		}
		else
		{
			this.lightPoints.GetComponent<ParticleSystem>().enableEmission = true;
			this.lightHexs.GetComponent<ParticleSystem>().enableEmission = true;
		}
		// Point particles fill a space 0.5 larger than the footprint, and hex particles fill one 1
		// smaller. A size of 1 gives the hex emitter zero scale.
		this.lightPoints.GetComponent<ParticleSystem>().transform.localScale = new Vector3(this.sizeX + 0.5f, this.sizeY + 0.5f, this.sizeZ + 0.5f);
		this.lightHexs.GetComponent<ParticleSystem>().transform.localScale = new Vector3(this.sizeX - 1f, this.sizeY - 1f, this.sizeZ - 1f);
	}

	/// <summary>
	/// drone_y has to be set before the first _update, because the drone's height curve reads it.
	/// </summary>
	private void Start()
	{
		this.drone_y = this.sizeY + 4f;
		this._update();
	}

	private void Update()
	{
		this.time += Time.deltaTime;
		this._update();
	}
}
