/*
 * Plays a collection effect. An icon spawned near a start point grows, then glides to an end point
 * and shrinks, and then the component removes itself and the icon.
 */
using UnityEngine;

public class DiamondCollectionEffect : MonoBehaviour {

	public int amount = 0;

	public float time = 0f;
	public GameObject resourceIcon;
	public Vector3 effectStartPoint = Vector3.zero;
	public Vector3 effectEndPoint = Vector3.zero;
	public float delay = 0.5f;

	void Start() {
		createIcon ();
		SoundSystem.playSE(39);
	}
	
	void Update() {
		// For the first delay seconds the icon only grows in place toward twice its size.
		if(time < delay ) {
			resourceIcon.transform.localScale = Vector3.Lerp(resourceIcon.transform.localScale, Vector3.one * 2, Time.deltaTime * 2);
			time += Time.deltaTime;
		} else {
			if(resourceIcon != null) {
				// Lerp by deltaTime*2 covers a fixed share of the remaining gap each frame, e.g.
				// 4% at 0.02 s per frame, so the icon slows as it nears the end.
				resourceIcon.transform.position = Vector3.Lerp(resourceIcon.transform.position, effectEndPoint, Time.deltaTime * 2);
				float dist = Vector3.Distance(resourceIcon.transform.position, effectEndPoint);
				if( dist < 0.1f) {
					Destroy(this);
				}
				if(dist < 1f) {
					resourceIcon.transform.localScale = Vector3.Lerp(resourceIcon.transform.localScale, Vector3.one * 0.2f, Time.deltaTime);
				}
			}
		}
	}

	void OnDestroy() {
		Destroy(resourceIcon);
	}

	void createIcon() {
		resourceIcon = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Sprite (resourceIcon)"));
		resourceIcon.transform.parent = GameObject.Find("UI").transform;
		// Places the icon at most 0.05 from the start point on each axis.
		resourceIcon.transform.position = effectStartPoint + new Vector3(Mathf.Cos(UnityEngine.Random.value * 360) * 0.05f, Mathf.Sin(UnityEngine.Random.value * 360) * 0.05f, 0);
		resourceIcon.transform.localScale = Vector3.zero;
		resourceIcon.name = "GameObject (resourceIcon)";
		UISprite sprite = resourceIcon.GetComponent<UISprite>();
		if(sprite != null) {
			sprite.width = sprite.height = 40;
		}
	}
}
