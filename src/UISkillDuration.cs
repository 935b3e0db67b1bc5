/*
 * Shows a fill bar that follows a target transform, empties over a set duration and then destroys
 * itself. create instantiates the prefab under the status display container and sets its target,
 * duration and colour. Update advances the elapsed time each frame.
 */
using UnityEngine;

public class UISkillDuration : MonoBehaviour {

	[SerializeField] private UISprite fillSprite;

	private WorldObjectTrackable trackable;

	private float duration;
	private float time;

	private void Awake(){
		trackable = gameObject.AddComponent<WorldObjectTrackable>();
	}

	private void Update(){
		time += Time.deltaTime;
		// Fill falls from 1 toward 0 as time passes. For example, with a duration of 4, one second
		// in gives 1 - 1/4 = 0.75.
		fillSprite.fillAmount = 1.0f - time / duration;

		if( time > duration ){
			Debug.Log("UISkillDuration destroy");
			Destroy(gameObject);
		}
	}

	public static UISkillDuration create(Transform target, float duration, Color color) {
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (skillDuration)", AssetSystem.LoadAssetMode.RESOURCES);
		GameObject base_obj = GameObject.Instantiate(prefab) as GameObject;
		Transform modelTransform = base_obj.transform;
		modelTransform.parent = UISystem.instance.statusDisplayContainer.transform;
		modelTransform.ResetLocalRTS();
		UISkillDuration skillDuration = base_obj.GetComponent<UISkillDuration>();
		skillDuration.trackable.target = target;
		skillDuration.duration = duration;
		skillDuration.fillSprite.color = color;

		return skillDuration;
	}

}
