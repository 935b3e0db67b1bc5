/*
 * Keeps an editable instance of the MeshFilter mesh and rebuilds its vertices, UVs and vertex
 * colours each LateUpdate from copies of the shared mesh's original data. Vertices are scaled per
 * axis and, for a billboard type, rotated to face Camera.main. UVs are scaled about a pivot given
 * in texels and then offset, and vertex colours are multiplied by a tint. Other components set
 * scale and color during Update, and LateUpdate applies them the same frame.
 */
using System;
using UnityEngine;

public class MeshEditable : MonoBehaviour
{
	/// <summary>
	/// For the FIXED types, the first named axis is taken from this object's transform and the
	/// second named axis is built from the camera's view direction. For Y_AXIS_UP_Z_AXIS_FORWARD,
	/// both axes come from the camera.
	/// </summary>
	public enum BillvoardType
	{
		NONE,
		Y_AXIS_UP_Z_AXIS_FORWARD = 1,
		Y_AXIS_FIXED_Z_AXIS_FORWARD = 10,
		X_AXIS_FIXED_Z_AXIS_FORWARD,
		Z_AXIS_FIXED_Y_AXIS_FORWARD,
		X_AXIS_FIXED_Y_AXIS_FORWARD,
		Z_AXIS_FIXED_X_AXIS_FORWARD,
		Y_AXIS_FIXED_X_AXIS_FORWARD
	}

	public MeshEditable.BillvoardType billboardType;

	public bool billboardReverse;

	/// <summary>
	/// When set, rgb is doubled after tinting, so a tint of 0.5 grey leaves the mesh unchanged and
	/// 1.0 doubles it. For example, a vertex r of 0.6 with tint 0.75 gives 0.9.
	/// </summary>
	public bool doubleColor;

	private MeshFilter meshFilter;

	private Mesh mesh;

	/// <summary>
	/// Copies of the original mesh data. Each frame's output is worked out from these, so scaling
	/// and tinting never build up from frame to frame.
	/// </summary>
	private Vector3[] vertices;

	private Vector2[] uv;

	private Color[] colors;

	public Vector3 scale = Vector3.one;

	/// <summary>
	/// Given in texels of the main texture. The y values are divided by the negative texture
	/// height, so texel rows count downward.
	/// </summary>
	public Vector2 uvScalePivot = Vector3.zero;

	public Vector2 uvScale = Vector3.one;

	public Vector2 uvOffset = Vector2.zero;

	public Color color = MeshEditable.COLOR_ONE;

	private static Color COLOR_ONE
	{
		get
		{
			return new Color(1f, 1f, 1f, 1f);
		}
	}

	private static Color DOUBLE_COLOR_ONE
	{
		get
		{
			return new Color(0.5f, 0.5f, 0.5f, 1f);
		}
	}

	private void Awake()
	{
		this.meshFilter = base.GetComponent<MeshFilter>();
	}

	/// <summary>
	/// Runs its setup only once and keeps retrying each frame until a shared mesh is assigned. The
	/// originals are read from sharedMesh before meshFilter.mesh creates the per-object copy, and a
	/// mesh with no vertex colours gets all-white ones.
	/// </summary>
	private void _update()
	{
		if (this.mesh != null)
		{
			return;
		}
		if (this.meshFilter.sharedMesh == null)
		{
			return;
		}
		this.vertices = this.meshFilter.sharedMesh.vertices;
		this.uv = this.meshFilter.sharedMesh.uv;
		this.colors = this.meshFilter.sharedMesh.colors;
		if (this.colors.Length == 0)
		{
			this.colors = new Color[this.meshFilter.sharedMesh.vertexCount];
			for (int i = 0; i < this.colors.Length; i++)
			{
				this.colors[i] = MeshEditable.COLOR_ONE;
			}
		}
		this.mesh = this.meshFilter.mesh;
	}

	/// <summary>
	/// The result is in this object's local space: the camera-facing world rotation is
	/// premultiplied by the inverse of this transform's rotation, because the vertices are local.
	/// With no main camera the mesh is left unrotated.
	/// </summary>
	private Quaternion getVertecesRotation()
	{
		if (Camera.main == null)
		{
			return Quaternion.identity;
		}
		Vector3 up = Camera.main.transform.up;
		Vector3 forward = Camera.main.transform.forward;
		Vector3 lhs = Vector2.zero;
		Vector3 vector = Vector2.zero;
		Vector3 vector2 = Vector2.zero;
		switch (this.billboardType)
		{
		case MeshEditable.BillvoardType.Y_AXIS_UP_Z_AXIS_FORWARD:
		{
			vector = up;
			// With billboardReverse false, forward points against the camera's view, toward the
			// viewer.
			vector2 = ((!this.billboardReverse) ? (-forward) : forward);
			Quaternion rotation = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation;
		}
		case MeshEditable.BillvoardType.Y_AXIS_FIXED_Z_AXIS_FORWARD:
		{
			vector = base.transform.up;
			vector2 = ((!this.billboardReverse) ? (-forward) : forward);
			// The cross products rebuild forward so it is perpendicular to the fixed up axis, and
			// this keeps the basis orthogonal for LookRotation.
			lhs = Vector3.Normalize(Vector3.Cross(vector, vector2));
			vector2 = Vector3.Cross(lhs, vector);
			Quaternion rotation2 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation2;
		}
		case MeshEditable.BillvoardType.X_AXIS_FIXED_Z_AXIS_FORWARD:
		{
			lhs = base.transform.right;
			vector2 = ((!this.billboardReverse) ? (-forward) : forward);
			vector = Vector3.Normalize(Vector3.Cross(vector2, lhs));
			vector2 = Vector3.Cross(lhs, vector);
			Quaternion rotation3 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation3;
		}
		case MeshEditable.BillvoardType.Z_AXIS_FIXED_Y_AXIS_FORWARD:
		{
			vector2 = base.transform.forward;
			vector = ((!this.billboardReverse) ? (-forward) : forward);
			lhs = Vector3.Normalize(Vector3.Cross(vector, vector2));
			vector = Vector3.Cross(vector2, lhs);
			Quaternion rotation4 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation4;
		}
		case MeshEditable.BillvoardType.X_AXIS_FIXED_Y_AXIS_FORWARD:
		{
			lhs = base.transform.right;
			vector = ((!this.billboardReverse) ? (-forward) : forward);
			vector2 = Vector3.Normalize(Vector3.Cross(lhs, vector));
			vector = Vector3.Cross(vector2, lhs);
			Quaternion rotation5 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation5;
		}
		case MeshEditable.BillvoardType.Z_AXIS_FIXED_X_AXIS_FORWARD:
		{
			vector2 = base.transform.forward;
			lhs = ((!this.billboardReverse) ? (-forward) : forward);
			vector = Vector3.Normalize(Vector3.Cross(vector2, lhs));
			Quaternion rotation6 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation6;
		}
		case MeshEditable.BillvoardType.Y_AXIS_FIXED_X_AXIS_FORWARD:
		{
			vector = base.transform.up;
			lhs = ((!this.billboardReverse) ? (-forward) : forward);
			vector2 = Vector3.Normalize(Vector3.Cross(lhs, vector));
			Quaternion rotation7 = Quaternion.LookRotation(vector2, vector);
			return Quaternion.Inverse(base.transform.rotation) * rotation7;
		}
		default:
			return Quaternion.identity;
		}
	}

	private void updateVerteces()
	{
		// Scale is applied before rotation. NONE skips the camera rotation entirely.
		if (this.billboardType == MeshEditable.BillvoardType.NONE)
		{
			int num = this.vertices.Length;
			Vector3[] array = new Vector3[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = Vector3.Scale(this.vertices[i], this.scale);
			}
			this.mesh.vertices = array;
		}
		else
		{
			Quaternion q = this.getVertecesRotation();
			int num2 = this.vertices.Length;
			Vector3[] array2 = new Vector3[num2];
			for (int j = 0; j < num2; j++)
			{
				array2[j] = q * Vector3.Scale(this.vertices[j], this.scale);
			}
			this.mesh.vertices = array2;
		}
		// The bounds have to follow the moved vertices, or culling would use the extents of the
		// unscaled mesh.
		this.mesh.RecalculateBounds();
	}

	private void updateColors()
	{
		if (this.doubleColor)
		{
			int num = this.colors.Length;
			Color[] array = new Color[num];
			for (int i = 0; i < num; i++)
			{
				array[i].r = this.colors[i].r * this.color.r * 2f;
				array[i].g = this.colors[i].g * this.color.g * 2f;
				array[i].b = this.colors[i].b * this.color.b * 2f;
				array[i].a = this.colors[i].a * this.color.a;
			}
			this.mesh.colors = array;
		}
		else
		{
			int num2 = this.colors.Length;
			Color[] array2 = new Color[num2];
			for (int j = 0; j < num2; j++)
			{
				array2[j].r = this.colors[j].r * this.color.r;
				array2[j].g = this.colors[j].g * this.color.g;
				array2[j].b = this.colors[j].b * this.color.b;
				array2[j].a = this.colors[j].a * this.color.a;
			}
			this.mesh.colors = array2;
		}
	}

	private Texture getMainTexture()
	{
		MeshRenderer component = base.GetComponent<MeshRenderer>();
		if (component == null)
		{
			return null;
		}
		if (component.sharedMaterial == null)
		{
			return null;
		}
		return component.sharedMaterial.mainTexture;
	}

	private void updateUv()
	{
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		Texture mainTexture = this.getMainTexture();
		if (mainTexture != null)
		{
			// For a texture 256 wide, a pivot of 128 gives 0.5. A uv of 0.75 with uvScale 2 and no
			// offset then becomes (0.75−0.5)·2+0.5 = 1.0. With no main texture, scaling is about
			// uv 0.
			zero.x = this.uvScalePivot.x / mainTexture.width;
			zero.y = this.uvScalePivot.y / (float)(-(float)mainTexture.height);
			zero2.x = zero.x + this.uvOffset.x / mainTexture.width;
			zero2.y = zero.y + this.uvOffset.y / (float)(-(float)mainTexture.height);
		}
		int num = this.uv.Length;
		Vector2[] array = new Vector2[num];
		for (int i = 0; i < num; i++)
		{
			array[i].x = (this.uv[i].x - zero.x) * this.uvScale.x + zero2.x;
			array[i].y = (this.uv[i].y - zero.y) * this.uvScale.y + zero2.y;
		}
		this.mesh.uv = array;
	}

	/// <summary>
	/// Runs in LateUpdate so that values written by other components' Update this frame show up in
	/// the same frame.
	/// </summary>
	private void LateUpdate()
	{
		this._update();
		if (this.mesh == null)
		{
			return;
		}
		this.updateVerteces();
		this.updateUv();
		this.updateColors();
	}
}
