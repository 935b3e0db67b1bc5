/*
 * Builds and shows the ring of perimeter marks around the base where drop ships may be placed, and
 * tests whether a touch point falls inside that drop zone. Start makes a container child, then,
 * depending on the scene kind, places straight segments (addSegment) or arc segments
 * (addArcSegment) from one prefab. Each segment adds one entry to each of the four public lists:
 * line mesh, body mesh, arrow particle and NG particle. Start, dispAttackArrows and
 * hideAttackArrows then choose which mesh set is rendered and which particles play.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatternedDropPerimeter : MonoBehaviour {
  GameObject container;
  public List<ParticleSystem> arrows = new List<ParticleSystem>();
  public List<ParticleSystem>ngArrows= new List<ParticleSystem>();
  public List<BaseAreaPerimeterMesh> lines = new List<BaseAreaPerimeterMesh>();
  public List<BaseAreaPerimeterMesh> ngLines = new List<BaseAreaPerimeterMesh>();

  /// <summary>
  /// Pattern ids tested by the switches in isDropShipPoint and Start; getDropPattern picks the one
  /// in use.
  /// </summary>
  public const int DROP_PATTERN_DEFAULT = 0;
  public const int DROP_PATTERN_ONEWAY  = 1;
  public const int DROP_PATTERN_PINCER  = 2;
  public const int DROP_PATTERN_SNEAK   = 3;

  /// <summary>
  /// Returns DROP_PATTERN_DEFAULT unconditionally, so the default branches in isDropShipPoint and
  /// Start are the ones that run.
  /// </summary>
  public static int getDropPattern() {
    int pattern = DROP_PATTERN_DEFAULT;
    return pattern;
  }

  /// <summary>
  /// Tests a point in the perimeter's local frame, where the base centre is the origin. The two
  /// special scenes use a box test; other scenes use a radius test against half the base area size,
  /// widened in a rear sector.
  /// </summary>
  public static bool isDropShipPoint(Vector3 touchPoint) {
    bool ret = false;

    if (SceneSystem.isNoise) {
      // A margin of 50 gives a half-width of 25, so x must lie in (-25, 25) and z in (-35, 25);
      // the extra 10 extends the box only toward -z.
      float margin = 25f * 2f;
      if (-(margin / 2f) < touchPoint.x && touchPoint.x < (margin / 2f) &&
          -(margin / 2f) - 10f < touchPoint.z && touchPoint.z < (margin / 2f)
      ) {
        ret = true;
      }
    } else if (SceneSystem.isTitanAssault) {
      // The same box with a half-width of 50: x in (-50, 50) and z in (-60, 50).
      float margin = 50f * 2f;
      if (-(margin / 2f) < touchPoint.x && touchPoint.x < (margin / 2f) &&
          -(margin / 2f) - 10f < touchPoint.z && touchPoint.z < (margin / 2f)
      ) {
        ret = true;
      }
    } else {
      // Always uses getBaseAreaSize(1), while Start picks 0 or 1 by isBattle. The halving is
      // integer division done before the float conversion, so a size of 45 gives a radius of 22.
      int   baseAreaSize = SceneSystem.DATA.getBaseAreaSize(1);
      float baseRadius   = baseAreaSize / 2;

      switch (getDropPattern()) {
      case DROP_PATTERN_ONEWAY:
      case DROP_PATTERN_PINCER:
      case DROP_PATTERN_SNEAK:
        break;

      default:
        // Atan2(x, z) gives the bearing from +z toward +x, and adding 360 to negative values maps
        // it into [0, 360). The 135 to 225 sector faces -z, and there the radius grows by 6. A
        // point at (0, 0, -10) gives 180, and (-10, 0, -10) gives -135 + 360 = 225, so both fall
        // inside.
        float angle = Mathf.Rad2Deg * Mathf.Atan2(touchPoint.x, touchPoint.z);
        if (angle < 0f) {
          angle += 360f;
        }
        if (135f <= angle && angle <= 225f) {
          baseRadius += 6f;
        }
        break;
      }

      // magnitude includes y, so a raised point needs a smaller horizontal distance to pass.
      float distanceFromBaseCenter = touchPoint.magnitude;
      if (distanceFromBaseCenter <= baseRadius) {
        ret = true;
      }
    }

    return ret;
  }

  void Start() {
    // The container must exist before any segment is added, because every segment is parented to
    // it; OnDestroy removes it together with all segments.
    container = new GameObject("GameObject (dropPerimeter)");
    container.transform.parent        = transform;
    container.transform.localPosition = Vector3.zero;
    container.transform.localScale    = Vector3.one;

    if (SceneSystem.isNoise) {

      float distance = 25f;

      // Each call adds 1 to distance, so the line sits at 26. Widths of 16 centred on -16, 0 and
      // 16 span x from -24 to 24 in three abutting pieces with patterns 1, 2 and 3.
      addSegment(distance, -16 , 16, 1);
      addSegment(distance,   0 , 16, 2);
      addSegment(distance,  16 , 16, 3);

    } else if (SceneSystem.isTitanAssault) {

      float baseRadiusTitanAssault = 50f;
      float meshMarginTitanAssault = 4f;
      // Widths of 20 centred every 20 units from -40 to 40 cover x from -50 to 50; the mesh
      // distance becomes 51 and the particles sit at z = -53.
      addSegment(baseRadiusTitanAssault, -40 , 16 + meshMarginTitanAssault, 1);
      addSegment(baseRadiusTitanAssault, -20 , 16 + meshMarginTitanAssault, 2);
      addSegment(baseRadiusTitanAssault, 0   , 16 + meshMarginTitanAssault, 2);
      addSegment(baseRadiusTitanAssault, 20  , 16 + meshMarginTitanAssault, 2);
      addSegment(baseRadiusTitanAssault, 40  , 16 + meshMarginTitanAssault, 3);

    } else {

      float baseAreaSize = 0f;
      {
      if(SceneSystem.isBattle){
        baseAreaSize = SceneSystem.DATA.getBaseAreaSize(1);
        }else{
       baseAreaSize =SceneSystem.DATA.getBaseAreaSize(0);
        }
        float baseRadiusGrid = baseAreaSize / 2f;
        // With the default pattern, three arcs are placed at +30, 0 and -30 degrees with patterns
        // 1, 2 and 3; the other cases all use pattern 0.
        switch (getDropPattern()) {
        case DROP_PATTERN_ONEWAY:
          addArcSegment(baseRadiusGrid, 15, 0);
          break;
  
        case DROP_PATTERN_PINCER:
          addArcSegment(baseRadiusGrid, 15, 0);
          addArcSegment(baseRadiusGrid, 195, 0);
          break;
  
        case DROP_PATTERN_SNEAK:
          addArcSegment(baseRadiusGrid, -30, 0);
          addArcSegment(baseRadiusGrid, +60, 0);
          break;
  
        default:
          addArcSegment(baseRadiusGrid, +30, 1);
          addArcSegment(baseRadiusGrid, +0, 2);
          addArcSegment(baseRadiusGrid, -30, 3);
          break;
        }
      }
    }
        // Tutorial battles show the normal lines and play the arrows. Other battles that are not
        // replays show the NG bodies and play the NG particles. Every remaining case shows the
        // normal lines and leaves all particles stopped, as the segment builders left them.
        if (SceneSystem.isBattle && SceneSystem.isTutorial) {
          lines.ForEach(x =>x.GetComponent<Renderer>().enabled=true);
            ngLines.ForEach(x=>x.GetComponent<Renderer>().enabled=false);
            arrows.ForEach(x=>x.Play());
        }else if (SceneSystem.isBattle && !SceneSystem.isReplay) {
            lines.ForEach(x =>x.GetComponent<Renderer>().enabled=false);
            ngLines.ForEach(x=>x.GetComponent<Renderer>().enabled=true);
            ngArrows.ForEach(x=>x.Play());
        } else {
            lines.ForEach(x =>x.GetComponent<Renderer>().enabled=true);
            ngLines.ForEach(x=>x.GetComponent<Renderer>().enabled=false);
        }
  }

  void OnDestroy() {
    Destroy(container);
  }

  /// <summary>
  /// Switches from the NG state to the normal one: normal meshes on, NG meshes off, and NG
  /// particles stopped before the arrows start.
  /// </summary>
  public void dispAttackArrows() {
    lines.ForEach(x =>x.GetComponent<Renderer>().enabled=true);
    ngLines.ForEach(x=>x.GetComponent<Renderer>().enabled=false);
    ngArrows.ForEach(x=>x.Stop());
    arrows.ForEach(x=>x.Play());
  }
  /// <summary>
  /// Stops only the arrow particles; the mesh visibility set by Start or dispAttackArrows stays as
  /// it is.
  /// </summary>
  public void hideAttackArrows(){
    arrows.ForEach(x=>x.Stop());
  }

  /// <summary>
  /// Transform.FindChild searches direct children by name; when no child matches, the method
  /// returns null instead of calling GetComponent.
  /// </summary>
  static T getChildComponent<T>(GameObject obj, string childName) where T : Component {
    var child = obj.transform.FindChild(childName);
    if (child == null) {
      return null;
    }
    return child.gameObject.GetComponent<T>();
  }

  /// <summary>
  /// Builds one arc segment at the given base radius, turned by angle degrees about the up axis.
  /// The meshes receive the negated angle, while the particles are rotated by +angle.
  /// </summary>
  void addArcSegment(float distance, float angle, int ptn) {
    distance += 1f; // add mesh margin. 

    GameObject segment;
    segment      = (GameObject)Instantiate(Resources.Load("Prefabs/misc/GameObject (baseAreaPerimeterSegment)"));
    segment.name = "GameObject (segment)";
    segment.transform.parent        = container.transform;
    segment.transform.localPosition = Vector3.zero;
    segment.transform.localScale    = Vector3.one;
    segment.transform.localRotation = Quaternion.identity;

    // The line and body meshes are built with the same arguments. lines collects the normal
    // outlines and ngLines the alternate bodies, and Start renders only one of the two sets.
    var segmentLine = getChildComponent<BaseAreaPerimeterMesh>(segment, "segmentLine");
    segmentLine.createArcMesh(ptn, distance, -angle);
    lines.Add(segmentLine);

    var segmentBody = getChildComponent<BaseAreaPerimeterMesh>(segment, "segmentBody");
    segmentBody.createArcMesh(ptn, distance, -angle);
    ngLines.Add(segmentBody);

    var arrowParticle = getChildComponent<ParticleSystem>(segment, "arrow");
    // Places the particle 2 units beyond the margin-adjusted distance on -z, rotated about up by
    // angle. With distance 21 and angle 30, (0, 0, -23) becomes about (-11.5, 0, -19.9), and the
    // particle is given the same yaw.
    arrowParticle.transform.localPosition = Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(0, 0, -(distance + 2));
    arrowParticle.transform.localScale    = Vector3.one;
    arrowParticle.transform.localEulerAngles = new Vector3(0, angle, 0);
    // Particles start stopped; Start or dispAttackArrows decides which set plays.
    arrowParticle.Stop();
    arrows.Add(arrowParticle);
    
    
    var arrowParticleNG = getChildComponent<ParticleSystem>(segment, "NG_Area");
    arrowParticleNG.transform.localPosition = Quaternion.AngleAxis(angle, Vector3.up) * new Vector3(0, 0, -(distance + 2));
    arrowParticleNG.transform.localScale    = Vector3.one;
    arrowParticleNG.transform.localEulerAngles = new Vector3(0, angle, 0);
    arrowParticleNG.Stop();
    ngArrows.Add(arrowParticleNG);
  }

  /// <summary>
  /// Straight counterpart of addArcSegment. The piece spans x - w/2 to x + w/2 at depth distance on
  /// the -z side, and its particles are centred at x.
  /// </summary>
  void addSegment(float distance, float x, float w, int ptn) {
    distance += 1f; // add mesh margin. 

    GameObject segment;
    segment      = (GameObject)Instantiate(Resources.Load("Prefabs/misc/GameObject (baseAreaPerimeterSegment)"));
    segment.name = "GameObject (segment)";
    segment.transform.parent        = container.transform;
    segment.transform.localPosition = Vector3.zero;
    segment.transform.localScale    = Vector3.one;
    segment.transform.localRotation = Quaternion.identity;

    float hw = w * 0.5f;

    var segmentLine = getChildComponent<BaseAreaPerimeterMesh>(segment, "segmentLine");
    segmentLine.createMesh(ptn, distance, x - hw, x + hw);
    lines.Add(segmentLine);

    var segmentBody = getChildComponent<BaseAreaPerimeterMesh>(segment, "segmentBody");
    segmentBody.createMesh(ptn, distance, x - hw, x + hw);
    ngLines.Add(segmentBody);

    var arrowParticle = getChildComponent<ParticleSystem>(segment, "arrow");
    arrowParticle.transform.localPosition = new Vector3(x, 0f, -(distance + 2));
    arrowParticle.transform.localScale = Vector3.one;
    arrowParticle.transform.localRotation = Quaternion.identity;
    arrowParticle.Stop();
    arrows.Add(arrowParticle);

    var arrowParticleNG = getChildComponent<ParticleSystem>(segment, "NG_Area");
    arrowParticleNG.transform.localPosition = new Vector3(x, 0f, -(distance + 2));
    arrowParticleNG.transform.localScale = Vector3.one;
    arrowParticleNG.transform.localRotation = Quaternion.identity;
    arrowParticleNG.Stop();
    ngArrows.Add(arrowParticleNG);
  }
}
