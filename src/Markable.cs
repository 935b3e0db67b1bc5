/*
 * Gives a structure a selection marker, except in non-tutorial battles. Start waits two frames,
 * adds the marker prefab as a child sized by the Status id and hides it. Update then shows the
 * marker while DragSystem has any selection, highlights it only on the selected object and copies
 * the Draggable overlap flag into it. The initialized flag keeps Update idle until Start finishes,
 * and OnDestroy removes the marker object.
 */
using UnityEngine;
using System.Collections;

public class Markable : MonoBehaviour {
	public const string PREFAB_PATH = "Prefabs/misc/GameObject (marker)";

	//----------------------------------------------------------------------

	private Status status;

	private Marker marker;
	private Draggable draggable;

	private GameObject markerObject;

	private bool isFindDraggable;

	private bool initialized_;
	public bool initialized { get { return initialized_; } }

	//----------------------------------------------------------------------

	IEnumerator Start()
	{
		// In battle the component removes itself unless the tutorial is running.
		if (SceneSystem.isBattle && false == SceneSystem.isTutorial) {
			Destroy(this);
			yield break;
		}

		status = GetComponent<Status>();

		// Id 6 and capital-type ids get no marker.
		if (6 == status.id
			|| Status.getIDType((int)status.id) == Status.ID_TYPE_CAPITAL)
		{
			Destroy(this);
			yield break;
		}

		// Update returns early during these two frames because initialized_ is still false.
		yield return null;
		yield return null;

		createMarker((int)status.id);

		markerObject = marker.gameObject;

		draggable = GetComponent<Draggable>();
		if (null != draggable) {
			isFindDraggable = true;
		}

		marker.SetSelected(false);
		marker.gameObject.SetActive(false);

		initialized_ = true;
	}

	//----------------------------------------------------------------------

	void Update()
	{
		if (!initialized_) {
			return;
		}

		if (isFindDraggable) {
			// Overlap is reported only while the object is at unit local scale.
			marker.isOverlap = draggable.overlapping && transform.localScale == Vector3.one;
		}

		bool isSelected = (null != DragSystem.SELECTED);
		bool isActive = markerObject.activeSelf;
		// Activity changes only when the selection state flips, and losing the selection also
		// clears the highlight.
		if (isSelected && !isActive) {
			markerObject.SetActive(true);
		} else if (!isSelected && isActive) {
			markerObject.SetActive(false);
			marker.SetSelected(false);
		}
		if (isSelected) {
			marker.SetSelected(DragSystem.SELECTED == gameObject);
		}
	}

	//----------------------------------------------------------------------

	void OnDestroy()
	{
		Destroy(markerObject);
	}

	//----------------------------------------------------------------------

	void createMarker(int id)
	{
		GameObject prefab = AssetSystem.instance.preLoadAsset(PREFAB_PATH, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES) as GameObject;
		GameObject markerObj = Instantiate(prefab) as GameObject;

		Transform t = markerObj.transform;
		t.parent = transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;

		markerObj.name = "Marker";

		marker = markerObj.GetComponent<Marker>();
		marker.SetSize(id);
	}
}
