using UnityEngine;

/// <summary>
/// Drives the look of a structure's model: which level model shows (children named "Lv1", "Lv2",
/// ...), the offset colour added to its materials (flashes, tints; faded over a given time), the
/// stealth look, its layer and renderers, and the box and centre of its meshes for hit effects and
/// health bars.
/// </summary>
public class StructureMeshControl : MonoBehaviour {
	public enum StructureType {
		NONE,
		MILITARY_BARRIER_TOWER_SUB
	}

	public const string OFFSET_COLOR_PROPERTY = "_OffsetColor";
	public const string TRANSPARENT_PROPERTY = "_Transparent";
	public const float STEALTH_ALPHA = 0.3f;

	/// <summary>
	/// The offset colour of a model with no effect on it: nothing added.
	/// </summary>
	public static Color defaultOffsetColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

	public StructureType type = StructureType.NONE;
	private int level = 1;
	private int skin = 0;

	private Color offsetColor = defaultOffsetColor;
	private Color fadeFrom;
	private Color fadeTo;
	private float fadeTime;
	private float fadeTimeCount;
	private bool fading;

	void Update() {
		if (!fading) {
			return;
		}
		fadeTimeCount += Time.deltaTime;
		float t = Mathf.Clamp01(fadeTimeCount / fadeTime);
		applyOffsetColor(Color.Lerp(fadeFrom, fadeTo, t));
		if (t >= 1.0f) {
			fading = false;
		}
	}

	/// <summary>
	/// Shows the model for the level: of the children named "Lv1", "Lv2", ... the highest one not
	/// above the level is active and the others are not. A size above 0 scales the model so the
	/// longest side of its meshes' box is that size.
	/// </summary>
	public void SetLevel(int level, int skin, StructureMeshLoader loader, float size) {
		this.level = level;
		this.skin = skin;

		Transform shown = null;
		int shownLevel = 0;
		foreach (Transform child in transform) {
			int childLevel;
			if (child.name.StartsWith("Lv") && int.TryParse(child.name.Substring(2), out childLevel) && childLevel <= level && childLevel > shownLevel) {
				shown = child;
				shownLevel = childLevel;
			}
		}
		foreach (Transform child in transform) {
			int childLevel;
			if (child.name.StartsWith("Lv") && int.TryParse(child.name.Substring(2), out childLevel)) {
				child.gameObject.SetActive(child == shown);
			}
		}

		if (size > 0) {
			Vector3 extents = getMeshesBounds().size;
			float longest = Mathf.Max(extents.x, Mathf.Max(extents.y, extents.z));
			if (longest > 0) {
				transform.localScale *= size / longest;
			}
		}
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public void SetLayer(int layer) {
		setLayer(transform, layer);
	}

	/// <summary>
	/// Fades the offset colour from its current value to color over time seconds; 0 sets it at once.
	/// </summary>
	public void setOffsetColor(Color color, float time) {
		if (time <= 0) {
			fading = false;
			applyOffsetColor(color);
			return;
		}
		fadeFrom = offsetColor;
		fadeTo = color;
		fadeTime = time;
		fadeTimeCount = 0;
		fading = true;
	}

	public void setRendererEnabled(bool enabled) {
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true)) {
			renderer.enabled = enabled;
		}
	}

	/// <summary>
	/// Makes the model see-through while stealthed, and solid again after.
	/// </summary>
	public void setStealthMaterial(bool stealth) {
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true)) {
			foreach (Material material in renderer.materials) {
				material.SetFloat(TRANSPARENT_PROPERTY, stealth ? STEALTH_ALPHA : 1.0f);
			}
		}
	}

	/// <summary>
	/// The box around all meshes of the model, centred relative to this object's position.
	/// </summary>
	public Bounds getMeshesBounds() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds bounds = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; i++) {
			bounds.Encapsulate(renderers[i].bounds);
		}
		bounds.center -= transform.position;
		return bounds;
	}

	/// <summary>
	/// The world position of the centre of the model's meshes.
	/// </summary>
	public Vector3 getModelCenter() {
		return transform.position + getMeshesBounds().center;
	}

	public HitArea getHitArea() {
		HitArea hitArea = new HitArea();
		hitArea.setDefault(getModelCenter());
		return hitArea;
	}

	public void playAnimation() {
		Animation animation = GetComponentInChildren<Animation>();
		if (animation != null) {
			animation.Play();
		}
	}

	private void applyOffsetColor(Color color) {
		offsetColor = color;
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true)) {
			foreach (Material material in renderer.materials) {
				material.SetColor(OFFSET_COLOR_PROPERTY, color);
			}
		}
	}

	private static void setLayer(Transform target, int layer) {
		target.gameObject.layer = layer;
		foreach (Transform child in target) {
			setLayer(child, layer);
		}
	}
}
