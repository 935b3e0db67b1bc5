/*
 * Fades a line drawn between two constellation stars. Update moves alpha toward 1 when isVisible
 * is set and toward 0 when it is not, then pushes it to the mesh each frame; setFadeIn and
 * setFadeOut only flip that flag. createMesh places this object between the first two stars in
 * constellationStars and builds the mesh to fit. getPair gives a star's partner on the line. Index
 * 0 and 1 are read directly, so the list needs at least two stars.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(GalaxyConstellationLineMesh))]
public class GalaxyConstellationLine : MonoBehaviour
{
    GalaxyConstellationLineMesh constellationLineMesh;

    public List<GalaxyConstellationStar> constellationStars = new List<GalaxyConstellationStar>();

    public bool isVisible = false;
    public float alpha = 0;

    // Use this for initialization
    void Awake()
    {
        constellationLineMesh = GetComponent<GalaxyConstellationLineMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isVisible)
        {
            // Fading in takes 0.5 s from 0 to 1; fading out takes 1 s.
            alpha = Mathf.Clamp01(alpha + 2.0f * Time.deltaTime);
            constellationLineMesh.setMeshColorAlpha(alpha);
        }
        else
        {
            alpha = Mathf.Clamp01(alpha - 1.0f * Time.deltaTime);
            constellationLineMesh.setMeshColorAlpha(alpha);
        }
    }

    /// <summary>
    /// Returns the first of the two entries that isn't star. If both entries are star, it returns
    /// null.
    /// </summary>
    public GalaxyConstellationStar getPair(GalaxyConstellationStar star)
    {
        GalaxyConstellationStar pair = null;
        for (int i = 0; i < 2; ++i)
        {
            if (constellationStars[i] != star)
            {
                pair = constellationStars[i];
                break;
            }
        }
        return pair;
    }

    public void createMesh()
    {
        transform.position = (constellationStars[0].transform.position + constellationStars[1].transform.position) * 0.50f;
        // After LookAt, local +z points at star 1, which is the +z end of the mesh.
        transform.transform.LookAt(constellationStars[1].transform.position, Vector3.up);
        float length = Vector3.Distance(constellationStars[0].transform.position, constellationStars[1].transform.position);
        // Each end is trimmed by the offset that matches the star it meets: starOffset when that
        // star's starIndex is 0, ringOffset otherwise.
        float offset0 = (constellationStars[1].starIndex == 0) ? constellationLineMesh.starOffset : constellationLineMesh.ringOffset;
        float offset1 = (constellationStars[0].starIndex == 0) ? constellationLineMesh.starOffset : constellationLineMesh.ringOffset;
        constellationLineMesh.createMesh(length, offset0, offset1);
    }

    public void setFadeIn()
    {
        isVisible = true;
    }

    public void setFadeOut()
    {
        isVisible = false;
    }
}
