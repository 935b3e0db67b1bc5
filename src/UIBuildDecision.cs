/*
 * Runs placement confirmation for a newly placed structure. Start switches the UI to the build
 * phase, spawns a yes/no panel above the mesh, starts an empty-space search and selects the
 * structure for dragging. Update pans the view onto it, keeps the panel above it facing the
 * camera, and handles taps. Yes requests construction unless the structure overlaps something; no
 * destroys it. OnDestroy returns the UI to home.
 */
using UnityEngine;


public class UIBuildDecision : MonoBehaviour {

    public int resource1;
    public int resource2;
    public int resource3;
    public int buildTime;

	private GameObject buildDecision;
	private bool lerpEnd;
	private float height = 2f;
    /// <summary>
    /// Counts live components: it is raised in Awake and lowered in OnDestroy.
    /// </summary>
    public static int instance_count = 0;

    void Awake() {
        instance_count++;
    }

	void Start() {
		UISystem.PHASE = (int)BasicDefine.UIPhase.BUILD;
		StatusDisplayable.refreshAll();

		if(this.gameObject.GetComponent<StructureMeshControl>() != null){
			Bounds bounds = this.gameObject.GetComponent<StructureMeshControl>().getMeshesBounds();
			// The panel sits 2 above the mesh top, with a floor of 5: a top of 4 gives 6, and a
			// top of 1 gives 3, raised to 5.
			height += bounds.max.y;
		}
		if( height < 5f){
			height = 5f;
		}
		buildDecision = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (buildDecision)"));
		buildDecision.transform.parent = this.gameObject.transform;
		buildDecision.transform.localPosition = Vector3.zero;
		buildDecision.transform.localScale = Vector3.one;
		buildDecision.name = "Panel (buildDecision)";

		buildDecision.transform.localPosition = new Vector3(0, 0,0);

		this.gameObject.GetComponent<Buildable>().refresh();
		
		PlaceInEmptySpaceable placeInEmpty =  this.gameObject.AddComponent<PlaceInEmptySpaceable>();
		placeInEmpty.startSearch(new Vector3());

		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(this.gameObject);
		PanView.MODE = (int)BasicDefine.ViewMode.ADJUST_SINGLE;
	}

	void Update() {
		if (!lerpEnd) {
				InertiaPanable panable = SceneSystem.WORLD.GetComponent<InertiaPanable>();
			// Each frame the pan position moves 3×deltaTime of the way toward the negated local
			// position. Dragging stays locked until the pan is within 0.5 of it.
			panable.position = Vector3.Lerp(panable.position, this.gameObject.transform.localPosition * -1, 3 * Time.deltaTime);
			this.gameObject.GetComponent<Draggable>().allowMove = false;
			if (Vector3.Distance(panable.position, this.gameObject.transform.localPosition * -1) < 0.5f) {
				lerpEnd = true;
				this.gameObject.GetComponent<Draggable>().allowMove = true;
				PanView.MODE = (int)BasicDefine.ViewMode.HOME;
			}
		}

		if (buildDecision != null) {
			buildDecision.transform.position = this.gameObject.transform.position + new Vector3(0, height, 0);
			buildDecision.transform.eulerAngles = UnityEngine.Camera.main.gameObject.transform.eulerAngles;
		}

		// A drag gesture skips tap handling.
		if (Inputs.didMove) return;

		if (Input.GetMouseButtonUp(0) && Inputs.hits != null) {
			for (int loop = 0; loop < Inputs.hits.Length; loop++) {
				if (Inputs.hits[loop].collider == null) {
					continue;
				}

				if (Inputs.hits[loop].collider.name == "Sprite (yes)") {
					Draggable draggable = this.gameObject.GetComponent<Draggable>();
					if (draggable == null || draggable.overlapping) {
						UISystem.displayAnnouncement(Localizable.parse("MSG_CANT_BUILD_HERE"));
						break;
					}
					// Destroy is deferred to the end of the frame, so requestConstruction still
					// runs. OnDestroy then restores the home phase while the structure itself
					// remains.
					Destroy(buildDecision);
					Destroy(this);
					this.gameObject.GetComponent<Buildable>().requestConstruction();
					break;
				}

				if (Inputs.hits[loop].collider.name == "Sprite (no)") {
					Destroy(this.gameObject);
					break;
				}
			}
		}
	}

	void OnDestroy() {
		UISystem.PHASE = (int)BasicDefine.UIPhase.HOME;
		StatusDisplayable.refreshAll();

		InertiaPanable inertiaPanable = SceneSystem.WORLD.GetComponent<InertiaPanable>();
		inertiaPanable.enabled = true;
		this.gameObject.GetComponent<Draggable>().allowMove =  true;
		instance_count--;
	}
}
