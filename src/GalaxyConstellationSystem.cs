using UnityEngine;

/// <summary>
/// Constellations of the galaxy map: every star "s0", "s1", ... of each area under "layout" gets its
/// GalaxyConstellationStar, and each star is joined by a line to the next one of its area.
/// </summary>
public class GalaxyConstellationSystem : MonoBehaviour
{
	/// <summary>
	/// Holds the lines and the stars' planet visuals.
	/// </summary>
	public GameObject constellationGameObject;

	public void addGalaxyConstellationStars()
	{
		constellationGameObject = new GameObject("GameObject (constellation)");
		constellationGameObject.transform.parent = transform;
		constellationGameObject.transform.localPosition = Vector3.zero;
		constellationGameObject.transform.localScale = Vector3.one;

		foreach (Transform area in transform.FindChild("layout")) {
			int areaIndex = int.Parse(area.name.Substring(1));
			GalaxyConstellationStar previous = null;
			for (int i = 0; area.FindChild("s" + i) != null; i++) {
				GalaxyConstellationStar star = area.FindChild("s" + i).gameObject.AddComponent<GalaxyConstellationStar>();
				star.constellationSystem = this;
				star.areaIndex = areaIndex;
				star.starIndex = i;
				if (previous != null) {
					addLine(previous, star);
				}
				previous = star;
			}
		}
	}

	private void addLine(GalaxyConstellationStar star0, GalaxyConstellationStar star1)
	{
		GameObject go = new GameObject("GameObject (constellationLine)");
		go.transform.parent = constellationGameObject.transform;
		go.AddComponent<GalaxyConstellationLineMesh>();
		GalaxyConstellationLine line = go.AddComponent<GalaxyConstellationLine>();
		line.constellationStars.Add(star0);
		line.constellationStars.Add(star1);
		line.createMesh();
		star0.constellationLines.Add(line);
		star1.constellationLines.Add(line);
	}
}
