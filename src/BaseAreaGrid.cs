/*
 * Builds a flat grid mesh for a base area and shows or hides it. updateGridScale fills shared
 * vertex, UV, colour and index lists with three parts: strips across a circle of diameter girdSize
 * along z, the same strips along x, and a ring around the circle. It then loads the lists into one
 * reused Mesh and hands it to a MeshFilter. Start builds the mesh once, so a later change to
 * girdSize needs another updateGridScale call. FixedUpdate applies the visible flag to the
 * renderer. It also calls playShieldAnimation on the first step after the object's world scale
 * turns from zero to non-zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAreaGrid : MonoBehaviour
{
	/// <summary>
	/// Mask for the 15 bits that randomRange takes from the seed.
	/// </summary>
	const uint RAND_MAX = 32767;//0x7fff
	const float RADIAN_MAX = (2.0f * Mathf.PI);

	public GameObject gridObject;
	private Renderer gridRenderer;
	
	/// <summary>
	/// Each strip is 2 × 0.05 = 0.1 units wide across its length.
	/// </summary>
	private const float gridWidthHalf = 0.05f;

	// メッシュ生成用の配列
	private List<Vector3> vertices = new List<Vector3>();
	private List<Vector2> uv = new List<Vector2>();
	private List<Color>	colors = new List<Color>();
	private List<int> triangles = new List<int>();
	/// <summary>
	/// A single Mesh instance is cleared and refilled on every rebuild rather than allocated again.
	/// </summary>
	private Mesh mesh = new Mesh();

	// Gridのサイズ
	private int _girdSize = 0;
	public int girdSize {
		get { return _girdSize; }
		set { _girdSize = value; }
	}

	// 表示状態
	private bool _visible = false;
	
	public bool visible {
		get { return _visible; }
		set {
			_visible = value; 
			// Applies the same on/off rule as FixedUpdate right away, so a change shows before the
			// next fixed step.
			gridObject.GetComponent<Renderer>().enabled =  _visible || alwaysView;
		}			
	}
	private bool alwaysView {
		get{
			//常時描画はない
			return false;
		}
	}
	
	private const	int		ringQuadCount = 64;	// リングポリゴン数
	private const	float	ringWidthHalf = 0.5f;	// リング幅(実際の幅はringWidthHalf*2.0)

	private uint randomSeed;
	
	private Transform cachedTransform;
	
	private bool shieldAnimationPlayed = false;

	void Awake()
	{
		gridRenderer = gridObject.GetComponent<Renderer>();
		cachedTransform = transform;
	}
	
	// 乱数生成
	private float randomRange(float min, float max)
	{
		// Linear congruential step: it returns bits 16–30 of the current seed and then advances
		// the seed with uint wraparound. Because ret/RAND_MAX lies in [0,1], the result lies in
		// [min,max] inclusive; a seed of 0 gives exactly min.
		uint ret = (randomSeed >> 16)& RAND_MAX;
		randomSeed = (randomSeed * 1103515245u) + 12345u;
		return min + ((max - min) * (ret / (float)RAND_MAX));
	}
	
	public void playShieldAnimation()
	{
	}
	
	void FixedUpdate()
	{
		bool view = _visible || alwaysView;
		gridRenderer.enabled = view;

		// The sum is zero only when all three scale axes are zero.
		float currentScaleSum = cachedTransform.lossyScale.sqrMagnitude;
		// Edge trigger: the animation plays once per change from zero to non-zero scale, and the
		// flag re-arms when the scale returns to zero.
		if (!shieldAnimationPlayed) {
			if (currentScaleSum != 0.0f) {
				playShieldAnimation();
				shieldAnimationPlayed = true;
			}
		}
		else {
			if (currentScaleSum == 0.0f) {
				shieldAnimationPlayed = false;
			}
		}
	}
	

	public void updateGridScale()
	{
		// Sizes below 2 return early and leave the previous mesh in place.
		if (girdSize < 2) {
			return;
		}
		
		triangles.Clear();
		vertices.Clear();
		uv.Clear();
		colors.Clear();

		// 4 vertices per strip in each direction plus 2 per ring step; 6 indices per strip plus 6
		// per stitched ring quad. Example girdSize 10: 40+40+128 = 208 vertices and 60+60+378 =
		// 498 indices.
		vertices.Capacity = (4 * girdSize) + (4 * girdSize) + (2 * ringQuadCount);
		uv.Capacity = vertices.Capacity;
		colors.Capacity = vertices.Capacity;
		triangles.Capacity = (6 * girdSize) + (6 * girdSize) + (6 * (ringQuadCount - 1));

		// Strips sit 1 unit apart from -r up to r-1. Example girdSize 4: r = 2, so z = -2, -1, 0,
		// 1.
		float r = girdSize / 2.0f;
		// Seeding from the frame count makes the marker/noise choice repeat for calls made in the
		// same frame.
		randomSeed = (uint)Time.frameCount;		

		// 球上の扇形
		for (int i = 0; i < girdSize; ++i) {
			
			//ポリゴンをつなげるにはこの時点で登録されているポリゴンをカウント
			int vertexIndex = vertices.Count;
			// Triangles (0,1,2) and (3,2,1) turn the four vertices added below into one quad.
			triangles.Add(vertexIndex + 0);
			triangles.Add(vertexIndex + 1);
			triangles.Add(vertexIndex + 2);
			triangles.Add(vertexIndex + 3);
			triangles.Add(vertexIndex + 2);
			triangles.Add(vertexIndex + 1);
			
			float z = (-r + (float)(i * 1.0f));
			float y = 0.0f;
			
			// 実際に配置した座標での半径(高さも含めた円周からの半径)
			float j = Mathf.Cos(Mathf.Asin(z / (float)r)) * (float)r;
			vertices.Add(new Vector3(-j, y, (z - gridWidthHalf)));
			vertices.Add(new Vector3(-j, y, (z + gridWidthHalf)));
			vertices.Add(new Vector3( j, y, (z - gridWidthHalf)));
			vertices.Add(new Vector3( j, y, (z + gridWidthHalf)));
			
			//70%の確率でテクスチャ座標をマーカーに設定
			if (0.3f < randomRange(0.0f, 1.0f)) {
				uv.Add( new Vector2(0.0f, 0.5f));
				uv.Add( new Vector2(0.0f, 0.75f));
				uv.Add( new Vector2(1.0f, 0.5f)); 
				uv.Add( new Vector2(1.0f, 0.75f));
			}
			//30%の確率でアップセットなノイズに設定
			else {
				float x = randomRange(0.0f, 1.0f);
				uv.Add( new Vector2(x + 0.5f,	0.75f));
				uv.Add( new Vector2(x + 0.5f,	0.99f));
				uv.Add( new Vector2(x,			0.75f));
				uv.Add( new Vector2(x,			0.99f));
			}
			
			// One colour per vertex keeps the colour array the same length as the vertex array.
			colors.Add(Color.white);
			colors.Add(Color.white);
			colors.Add(Color.white);
			colors.Add(Color.white);
		}
		
		// 球上の扇形(図形を横に90度回転させたのと同義)
		for (int i = 0; i < girdSize; ++i) {
			
			int vertexIndex = vertices.Count;
			triangles.Add(vertexIndex + 0);
			triangles.Add(vertexIndex + 1);
			triangles.Add(vertexIndex + 2);
			triangles.Add(vertexIndex + 3);
			triangles.Add(vertexIndex + 2);
			triangles.Add(vertexIndex + 1);
			
			// Mirrors the first loop with the axes swapped: strips run along z and take their
			// width along x.
			float x = (-r + (float)(i * 1.0f));
			float y = 0.0f;
			
			// 実際に配置した座標での半径(高さも含めた円周からの半径)
			float j = Mathf.Cos(Mathf.Asin(x / (float)r)) * (float)r;
			vertices.Add(new Vector3((x + gridWidthHalf), y, - j));
			vertices.Add(new Vector3((x - gridWidthHalf), y, - j));
			vertices.Add(new Vector3((x + gridWidthHalf), y,   j));
			vertices.Add(new Vector3((x - gridWidthHalf), y,   j));
			
			//70%の確率でテクスチャ座標をマーカーに設定
			if (0.3f < randomRange(0.0f, 1.0f)) {
				uv.Add( new Vector2(0.0f, 0.5f));
				uv.Add( new Vector2(0.0f, 0.75f));
				uv.Add( new Vector2(1.0f, 0.5f)); 
				uv.Add( new Vector2(1.0f, 0.75f));
			}
			//30%の確率でアップセットなノイズに設定
			else {
				float k = randomRange(0.0f, 1.0f);
				uv.Add( new Vector2(k + 0.5f,	0.75f));
				uv.Add( new Vector2(k + 0.5f,	0.99f));
				uv.Add( new Vector2(k,			0.75f));
				uv.Add( new Vector2(k,			0.99f));
			}
			
			colors.Add(Color.white);
			colors.Add(Color.white);
			colors.Add(Color.white);
			colors.Add(Color.white);
		}
		
		//上下リング
		for (int i = 0; i < ringQuadCount; ++i) {
			// Every step adds an inner/outer pair; from the second step on, the pair is stitched
			// to the previous pair at vertexIndex-2 and -1. So 64 pairs give 63 quads.
			if (i != 0) {
				int vertexIndex = vertices.Count;
				triangles.Add(vertexIndex - 2);
				triangles.Add(vertexIndex - 1);
				triangles.Add(vertexIndex + 0);
				triangles.Add(vertexIndex + 1);
				triangles.Add(vertexIndex + 0);
				triangles.Add(vertexIndex - 1);
			}
			
			// Dividing by ringQuadCount-1 makes the last step reach 2π, so the final pair lands on
			// the first pair's position and closes the ring.
			float rad = RADIAN_MAX * (i / (float)(ringQuadCount - 1));
			float rx = Mathf.Sin(rad);
			float rz = Mathf.Cos(rad);
			
			//リング部分の座標。
			vertices.Add(new Vector3(rx * (float)r, 0.0f, rz * (float)r));
			vertices.Add(new Vector3(rx * (r + ringWidthHalf), 0.0f, rz * (r + ringWidthHalf)));
			
			//ノイズに設定
			uv.Add( new Vector2( 0.0f, 0.25f));
			uv.Add( new Vector2( 0.0f, 0.5f));

			colors.Add(Color.white);
			colors.Add(Color.white);
		}
		
		// Clearing first lets the new vertex count be assigned without clashing with the old index
		// array.
		mesh.Clear();
		mesh.name = "GridMesh";
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		// If gridObject has no MeshFilter, one is added to this component's own GameObject
		// instead.
		MeshFilter filter = gridObject.GetComponent<MeshFilter>();
		if (filter == null) {
			filter = this.gameObject.AddComponent<MeshFilter>();
		}
		if (filter != null) {
			filter.sharedMesh = mesh;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// With the default girdSize of 0, no mesh is built here.
		updateGridScale();
	}
}
