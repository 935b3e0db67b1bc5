/*
 * Merges the meshes of listed child objects into one combined mesh per shared material.
 * combineMeshes first discards earlier results, then groups each active child's mesh by material
 * under a new child GameObject, hides the source renderers and builds each combined mesh. Inactive
 * targets get their renderers switched back on, and OnDestroy frees the generated objects and
 * meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshCombinable : MonoBehaviour {
	public List<GameObject> targets = new List<GameObject>();

	private class CombinedObject {
		public GameObject gameObject;
		public List<CombineInstance> combine;
		public Mesh mesh;
	}

	/// <summary>
	/// Keyed by the target's shared material, with one combined child and mesh per distinct
	/// material.
	/// </summary>
	private Dictionary<Material, CombinedObject> combinedObjects = new Dictionary<Material, CombinedObject>();

	//----------------------------------------------------------------------

	public void destroyCombinedMeshs()
	{
		foreach(CombinedObject co in combinedObjects.Values) {
			Destroy(co.gameObject);
			Destroy(co.mesh);
		}
		combinedObjects.Clear();
	}

	//----------------------------------------------------------------------

	public void combineMeshes()
	{
		// Discarding first lets combineMeshes be called repeatedly without leaving old combined
		// children or meshes behind.
		destroyCombinedMeshs();

		foreach (GameObject target in targets) {
			if (target == null) {} 
			else if (!target.transform.IsChildOf (this.transform)) {
				Debug.Log ("not a child element");
			} else if (target.activeInHierarchy) {
				// The layer comes from the first target seen for a material; later targets on
				// other layers share that child.
				int layer = target.layer;
				// Each active target must have both a MeshRenderer and a MeshFilter.
				Material material = target.GetComponent<MeshRenderer> ().sharedMaterial;
				Mesh mesh = target.GetComponent<MeshFilter> ().sharedMesh;
				Matrix4x4 matrix = target.transform.localToWorldMatrix;

				CombinedObject co = null;
				if (!combinedObjects.ContainsKey (material)) {
					co = new CombinedObject ();
					combinedObjects.Add (material, co);

					co.gameObject = new GameObject ();
					co.gameObject.name = "GameObject(combined) " + material.name;
					co.gameObject.layer = layer;
					co.gameObject.transform.parent = this.transform;
					co.gameObject.AddComponent<MeshFilter>();
					co.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
					co.combine = new List<CombineInstance>();
					co.mesh = new Mesh();
					co.gameObject.GetComponent<MeshFilter> ().sharedMesh = co.mesh;
				} else {
					co = combinedObjects [material];
				}
				
				CombineInstance ci = new CombineInstance();
				ci.mesh = mesh;
				// Converts the target's world matrix into the combined child's local space, so the
				// vertices land where the target was drawn even though the child sits under this
				// transform.
				ci.transform = co.gameObject.transform.worldToLocalMatrix * matrix;
				co.combine.Add(ci);

				target.GetComponent<MeshRenderer>().enabled = false;
			} else {
				// Inactive targets are left out of the merge and their renderer is enabled again.
				target.GetComponent<MeshRenderer> ().enabled = true;
			}
		}
		foreach (CombinedObject co in combinedObjects.Values) {
			co.mesh.CombineMeshes(co.combine.ToArray());
			// The instance lists are emptied once the meshes are built, because the next call
			// recreates everything.
			co.combine.Clear();
		}
	}

	//----------------------------------------------------------------------

	void OnDestroy()
	{
		destroyCombinedMeshs();
	}

	//----------------------------------------------------------------------

	void Start()
	{
	}
}
