/*
 * Builds and owns a flat strip mesh in the local XZ plane, size wide and centred on the origin
 * along z. It is made of three quads: a cap at each end and a stretched middle part. The caps take
 * the left half of the texture (mirrored at the -z end), and the middle takes the right half. Fade
 * alpha is held in meshColorAlpha and written into the vertex colours. OnDestroy detaches the mesh
 * from the MeshFilter and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyConstellationLineMesh : MonoBehaviour {

    private Mesh mesh;

    /// <summary>
    /// Kept even when no mesh exists yet, so a mesh built later starts at the current fade alpha.
    /// </summary>
    private float meshColorAlpha = 0;

    public float size = 1;
    /// <summary>
    /// How far each end is pulled in from the line's endpoints; the caller picks which one for each
    /// end.
    /// </summary>
    public float starOffset = 3;
    public float ringOffset = 5;

    void OnDestroy()
    {
        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        // The filter lets go of the mesh before it is destroyed.
        if (meshFilter != null) meshFilter.sharedMesh = null;
        
        if (mesh)
        {
            GameObject.Destroy(mesh);
        }
    }

    /// <summary>
    /// E.g. length 20, offset0 3, offset1 5, size 1 puts the +z cap at z 7..6, the middle at 6..-4
    /// and the -z cap at -4..-5. If length is under offset0 + offset1 + 2*size, the middle quad's
    /// ends cross.
    /// </summary>
    public void createMesh(float length, float offset0, float offset1)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Color> color = new List<Color>();
        List<int> triangles = new List<int>();
        
        vertices.Add(new Vector3(size * 0.5f, 0, length * 0.5f - offset0)); // 0
        vertices.Add(new Vector3(-size * 0.5f, 0, length * 0.5f - offset0)); // 1
        vertices.Add(new Vector3(size * 0.5f, 0, length * 0.5f - offset0 - size)); // 2
        vertices.Add(new Vector3(-size * 0.5f, 0, length * 0.5f - offset0 - size)); // 3

        // Vertices 4/5 and 8/9 repeat the cap edges so that each quad can carry its own UVs.
        vertices.Add(new Vector3(size * 0.5f, 0, length * 0.5f - offset0 - size)); // 4
        vertices.Add(new Vector3(-size * 0.5f, 0, length * 0.5f - offset0 - size)); // 5
        vertices.Add(new Vector3(size * 0.5f, 0, -(length * 0.5f - offset1) + size)); // 6
        vertices.Add(new Vector3(-size * 0.5f, 0, -(length * 0.5f - offset1) + size)); // 7

        vertices.Add(new Vector3(size * 0.5f, 0, -(length * 0.5f - offset1) + size)); // 8
        vertices.Add(new Vector3(-size * 0.5f, 0, -(length * 0.5f - offset1) + size)); // 9
        vertices.Add(new Vector3(size * 0.5f, 0, -(length * 0.5f - offset1))); // 10
        vertices.Add(new Vector3(-size * 0.5f, 0, -(length * 0.5f - offset1))); // 11

        // All v values span 0.5..1. u runs 0..0.5 for the caps and 0.5..1 for the middle.
        uv.Add(new Vector2(0, 1)); // 0
        uv.Add(new Vector2(0, 0.5f)); // 1
        uv.Add(new Vector2(0.5f, 1)); // 2
        uv.Add(new Vector2(0.5f, 0.5f)); // 3

        uv.Add(new Vector2(0.5f, 1)); // 4
        uv.Add(new Vector2(0.5f, 0.5f)); // 5
        uv.Add(new Vector2(1, 1)); // 6
        uv.Add(new Vector2(1, 0.5f)); // 7

        uv.Add(new Vector2(0.5f, 1)); // 8
        uv.Add(new Vector2(0.5f, 0.5f)); // 9
        uv.Add(new Vector2(0, 1)); // 10
        uv.Add(new Vector2(0, 0.5f)); // 11

        // Every vertex is white with the current alpha.
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));

        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));

        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));
        color.Add(new Color(1, 1, 1, meshColorAlpha));

        // Two triangles per quad, each built from one quad's four vertices.
        triangles.Add(0);
        triangles.Add(1);
        triangles.Add(2);

        triangles.Add(3);
        triangles.Add(2);
        triangles.Add(1);

        triangles.Add(4);
        triangles.Add(5);
        triangles.Add(6);

        triangles.Add(7);
        triangles.Add(6);
        triangles.Add(5);

        triangles.Add(8);
        triangles.Add(9);
        triangles.Add(10);

        triangles.Add(11);
        triangles.Add(10);
        triangles.Add(9);

        // The mesh field always holds the most recent mesh; setMeshColorAlpha and OnDestroy act on
        // it.
        mesh = new Mesh();
        mesh.name = "constellationLine";
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.colors = color.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.Optimize();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        // A MeshFilter is added when the object lacks one.
        if (meshFilter == null) meshFilter = this.gameObject.AddComponent<MeshFilter>();
        if (meshFilter != null) meshFilter.sharedMesh = mesh;
    }

    public void setMeshColorAlpha(float alpha)
    {
	    
        // Nothing is rebuilt when the alpha is unchanged.
        if (meshColorAlpha != alpha)
        {
            meshColorAlpha = alpha;
            if (this.mesh != null)
            {
			    // Mesh.colors returns a copy, so the edited array has to be assigned back.
			    Color[] colors = this.mesh.colors;
		        for(int i=0; i < colors.Length; i++)
                {
                    colors[i].a = alpha;
                }
                this.mesh.colors = colors;
            }
        }
    }
}
