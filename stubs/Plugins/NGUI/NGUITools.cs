// Replaces NGUI (the engine's UI library): NGUITools, the helpers for children, layers, cameras, colliders and UI sounds.
using UnityEngine;

public static class NGUITools
{
	static float mSoundVolume = 1f;
	static AudioSource mSoundSource;

	public static float soundVolume { get { return mSoundVolume; } set { mSoundVolume = value; } }

	// Plays the clip once at the UI's sound volume; nothing when there is no clip or no volume.
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null || mSoundVolume <= 0.01f) return null;
		if (mSoundSource == null) mSoundSource = new GameObject("NGUI Sound").AddComponent<AudioSource>();
		mSoundSource.PlayOneShot(clip, mSoundVolume);
		return mSoundSource;
	}

	// An instance of the prefab as a child of parent, on parent's layer, with an identity local transform.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetLayer(t.GetChild(i).gameObject, layer);
	}

	// The camera that sees the layer, the main camera first.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0) return main;
		foreach (Camera cam in Camera.allCameras)
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	// Gives the object a box collider covering all its widgets.
	public static void AddWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Bounds b = CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}

	// The box holding every active, enabled widget under content, in relativeTo's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(c);
				if (any) b.Encapsulate(p);
				else { b = new Bounds(p, Vector3.zero); any = true; }
			}
		}
		return b;
	}
}
