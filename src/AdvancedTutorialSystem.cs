/*
 * Runs a queue of scripted, multi-step tutorials on top of a scene, one at a time. Awake fills
 * tutorialQueue from the scene flags and from which tutorials are already recorded as done. Start
 * blocks normal input and calls nextTutorial, which dequeues a TYPE and sets PHASE to 0. Each
 * write to PHASE runs that step's one-off entry actions, such as messages, arrows and saving.
 * Update runs the per-frame work of the current step (easing the camera onto a target, waiting for
 * a tap, a named button or a timer) and calls incrementPhase when it is met. Entering the last
 * phase of a type saves it and starts the next queued type; when the queue is empty the component
 * destroys itself and OnDestroy restores input, the battle timer and the static TYPE.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Must sit on the same GameObject as a GalaxySystem whenever the galaxy checks run, because
/// isGalaxyScene and the last step of TYPE_BOSS_BATTLE_3 read it through gameObject.
/// </summary>
public class AdvancedTutorialSystem : MonoBehaviour
{

	/// <summary>
	/// Tutorial ids. Each value also forms the saved completion key as prefix plus the number, so
	/// TYPE_GATTLING is stored as "tutorial_8". Changing a value therefore makes a finished
	/// tutorial count as unplayed. The structure types are also matched against layout "id" fields
	/// in getStructureExist and used in scene object names such as "GameObject (8)[1]".
	/// </summary>
	public const int TYPE_NONE = -1;
	public const int TYPE_GATTLING = 8;
	public const int TYPE_MORTAR = 9;
	public const int TYPE_DRONEBASE = 13;
	public const int TYPE_RAIL = 24;
	public const int TYPE_BEAM = 25;
	public const int TYPE_LAZER = 53;
	public const int TYPE_ALLIANCE_HALL = 50;
	public const int TYPE_BARRIER = 58;
	/// <summary>
	/// From here on the values are not compared with layout ids; they only select tutorial flows
	/// and their save keys.
	/// </summary>
	public const int TYPE_PVP = 1000;
	public const int TYPE_BOSS_BATTLE_1 = 1001;
	public const int TYPE_BOSS_BATTLE_2 = 1002;
	public const int TYPE_BOSS_BATTLE_3 = 1003;
	public const int TYPE_DRONE_KIND4 = 1004;
	public const int TYPE_CAPITAL_KIND2 = 1005;
	public const int TYPE_LEVELUP = 1006;
	public const int TYPE_STAR_COMMAND_LV_2 = 1007;
	public const int TYPE_BOSS_BATTLE_4 = 1008;
	public const int TYPE_GALAXY_NAVI = 1009;
	public const int TYPE_ALIMENT = 1010;
	public const int TYPE_VIP_SHORTEN = 1011;
	public const int TYPE_GALAXY_NAVI_FIRST = 1012;
	public const int TYPE_GALAXY_BOSS_NAVI = 1013;
	public const int TYPE_NOISE_BATTLE_1 = 1014;
	public const int TYPE_NOISE_BATTLE_2 = 1015;
	public const int TYPE_ELEMENT_SYSTEM = 1016;

	/// <summary>
	/// Shared by every save key, both in EncryptedPlayerPrefs and in the player's "tutorial" data,
	/// e.g. "tutorial_1005".
	/// </summary>
	private const string prefix = "tutorial_";

	/// <summary>
	/// Found on the UISystem object in Start, paused while tutorials run and resumed in OnDestroy.
	/// It stays null when UISystem.instance is missing, and both uses check for that.
	/// </summary>
	public UIBattleTimable timer;

	/// <summary>
	/// Tutorial currently running, held statically. It is TYPE_NONE before the first dequeue and
	/// after OnDestroy, and Update and the PHASE setter both switch on it.
	/// </summary>
	public static int TYPE = TYPE_NONE;

	/// <summary>
	/// The single pointer currently shown: a bouncing arrow, or the hand prefab in
	/// TYPE_CAPITAL_KIND2. addBounceArrow destroys the previous object before creating another, so
	/// this field holds at most one.
	/// </summary>
	public GameObject bounceArrow = null;
	/// <summary>
	/// Message box from addMessagePanel. Each call destroys and replaces it, and later phases
	/// destroy it when the message ends.
	/// </summary>
	public GameObject messagePanel = null;

	/// <summary>
	/// Gate for incrementPhase. nextTutorial sets it to true before the first PHASE write, so
	/// advance requests made before any tutorial starts are ignored.
	/// </summary>
	public bool isPlaying = false;
	/// <summary>
	/// Object the current step pans to, waits for a tap on, or points at. Most types assign it in
	/// their phase 0 entry. TYPE_PVP, TYPE_GALAXY_NAVI and TYPE_GALAXY_BOSS_NAVI never assign it in
	/// this class, so it must already hold a value when they start.
	/// </summary>
	public GameObject target;
	/// <summary>
	/// Seconds since the last PHASE write. The setter resets it at its end and Update increases it
	/// at the end of each frame, except on frames that return early. Only phase 8 of
	/// TYPE_BOSS_BATTLE_4 reads it.
	/// </summary>
	public float timeFromPrevPhase = 0.0f;

	/// <summary>
	/// Set in Awake and used by the static incrementPhase. It is not cleared on destroy, but
	/// Unity's null comparison treats a destroyed component as null, so incrementPhase stops acting
	/// once this component is gone.
	/// </summary>
	public static AdvancedTutorialSystem instance = null;
	/// <summary>
	/// Backing value for PHASE. Being static, it carries over between tutorials until nextTutorial
	/// writes 0.
	/// </summary>
	private static int _PHASE = 0;
	/// <summary>
	/// Tutorials still to run, in play order. Filled by checkTutorialType in Awake and consumed one
	/// per nextTutorial call.
	/// </summary>
	public Queue<int> tutorialQueue = new Queue<int>();

	/// <summary>
	/// Cache for getStructureExist. Slot 0 holds player type 1 and slot 1 holds player type 2; each
	/// slot is built on first use and never refreshed.
	/// </summary>
	public List<int>[] existingStructures = new List<int>[2];

	/// <summary>
	/// Runs before Start, so the queue is decided before Start begins the first tutorial.
	/// </summary>
	private void Awake()
	{
		instance = this;
		checkTutorialType(tutorialQueue);
	}

	/// <summary>
	/// Blocks ordinary input and pauses the battle timer for the whole run of queued tutorials,
	/// then starts the first one. With an empty queue nextTutorial destroys the component at once,
	/// and OnDestroy undoes both changes.
	/// </summary>
	private void Start()
	{
		Inputs.MODE = Inputs.MODE_DISABLE;

		if (UISystem.instance != null)
		{
			timer = UISystem.instance.gameObject.GetComponent<UIBattleTimable>();
		}
		if (timer != null)
		{
			timer.isActive = false;
		}

		// No type is passed, so nothing is saved before the first dequeue.
		nextTutorial();
	}

	/// <summary>
	/// Restores input to MODE_NORMAL rather than to the mode in place before Start, then resumes
	/// the timer. Resetting the static TYPE leaves it at TYPE_NONE for any other reader once this
	/// component is gone.
	/// </summary>
	private void OnDestroy()
	{
		Inputs.MODE = Inputs.MODE_NORMAL;
		if (timer != null)
		{
			timer.isActive = true;
		}
		TYPE = TYPE_NONE;
	}

	/// <summary>
	/// Per-frame half of each step. For the current TYPE and PHASE it eases the camera or waits for
	/// a tap, a named UI button or elapsed time, then calls incrementPhase. Cases that only break
	/// are steps ended from outside this class (through incrementPhase or the public PHASE setter)
	/// or by a callback registered in the setter. TYPE_NONE and unknown types reach the default and
	/// log an error on every frame.
	/// </summary>
	public void Update()
	{
		switch (TYPE)
		{
			case TYPE_GATTLING:
				switch (PHASE)
				{
					case 0:
						// If the phase-0 lookup found nothing, writing 0 again reruns the setter's
						// lookup every frame until the object exists. The return also skips the
						// timeFromPrevPhase increment.
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							// Eases the world panner toward the negated local position of target.
							// Each frame closes 5 × deltaTime of the remaining gap, which is about
							// 8.3% at 60 fps.
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							// Completion is judged by zoom alone. Once zoom is within 0.2 of 21,
							// both zoom and pan are snapped, so the pan may jump the rest of the
							// way. Example at 60 fps starting from zoom 40: the gap shrinks 8.3% a
							// frame, from 19 to under 0.2 in about 53 frames, just under a second.
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					// Nothing per frame. The setter has selected the target and queued messages,
					// and this step ends only when PHASE is advanced from outside this class.
					case 1:
						break;
					case 2:
						// Returns zoom to PinchView.DEFAULT_ZOOM with the same easing and 0.2
						// tolerance. Reaching it enters phase 3, whose setter saves this type and
						// starts the next queued one.
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					// Seen only when the queue was empty at phase 3, for the rest of the frame
					// before Unity carries out the deferred Destroy. Otherwise the setter has
					// already switched TYPE.
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING: focus on the structure object with suffix [1],
			// wait, zoom back, finish.
			case TYPE_MORTAR:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING, with the drone base object as target.
			case TYPE_DRONEBASE:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING, with the rail object as target.
			case TYPE_RAIL:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING, with the beam object as target.
			case TYPE_BEAM:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING, with the lazer object as target.
			case TYPE_LAZER:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same four-step flow as TYPE_GATTLING, with the alliance hall object carrying suffix
			// [1] as target.
			case TYPE_ALLIANCE_HALL:
				switch (PHASE)
				{
					case 0:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 1:
						break;
					case 2:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Phase 0 advances itself inside the setter, so per-frame work starts at phase 1 with
			// the same focus and zoom as the structure tutorials.
			case TYPE_CAPITAL_KIND2:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						if (target == null)
						{
							// Writing 0 reruns the phase-0 setter, which pushes another blocking
							// UI entry, looks the capital up again and advances straight back to
							// 1.
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 2:
						break;
					case 3:
						// The tap on the capital the hand points at, which selects it for the next battle.
						if (checkMouseInputHit(target, Inputs.hits))
						{
							incrementPhase();
						}
						break;
					case 4:
						// Waits until ShipSelectable reports this capital's Status id as selected.
						// target is read here without a null check.
						if (ShipSelectable.SELECTED_CAPITAL == target.GetComponent<Status>().id)
						{
							incrementPhase();
						}
						break;
					case 5:
						break;
					case 6:
						// Zooms back to default; phase 7's setter then clears the blocking UI and
						// moves on.
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 7:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// No per-frame work in any phase; every step of this tutorial is ended from outside
			// this class.
			case TYPE_DRONE_KIND4:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					case 2:
						break;
					case 3:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Flow shared with TYPE_GALAXY_NAVI and TYPE_GALAXY_BOSS_NAVI. The phase-0 setter puts
			// an arrow on target and advances, phase 1 here runs once to start a galaxy move, and
			// phase 3 zooms out to MIN_ZOOM.
			case TYPE_PVP:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						// Runs for a single frame. It clears any selection, asks GalaxySystem to
						// move to the target's world position (not the local position used
						// elsewhere), resets zoom instantly and advances to the message step.
						// target is dereferenced without a null check.
						GalaxySystem galaxySystem = SceneSystem.WORLD.GetComponent<GalaxySystem>();
						galaxySystem.selectedObj = null;
						galaxySystem.movePosition = target.transform.position;
						galaxySystem.moveAction = true;
						PinchView.ZOOM = PinchView.DEFAULT_ZOOM;
						incrementPhase();
						break;
					case 2:
						break;
					case 3:
						// Eases toward PinchView.MIN_ZOOM. Reaching it enters phase 4, which
						// removes the arrow and finishes the type.
						float minZoom = PinchView.MIN_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, minZoom, 5.0f * Time.deltaTime);
						if (minZoom - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < minZoom + 0.2f)
						{
							PinchView.ZOOM = minZoom;
							incrementPhase();
						}
						break;
					case 4:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Same per-frame flow as TYPE_PVP; only the setter's messages differ.
			case TYPE_GALAXY_NAVI:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						GalaxySystem galaxySystem = SceneSystem.WORLD.GetComponent<GalaxySystem>();
						galaxySystem.selectedObj = null;
						galaxySystem.movePosition = target.transform.position;
						galaxySystem.moveAction = true;
						PinchView.ZOOM = PinchView.DEFAULT_ZOOM;
						incrementPhase();
						break;
					case 2:
						break;
					case 3:
						float minZoom = PinchView.MIN_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, minZoom, 5.0f * Time.deltaTime);
						if (minZoom - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < minZoom + 0.2f)
						{
							PinchView.ZOOM = minZoom;
							incrementPhase();
						}
						break;
					case 4:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Both phases are handled by the setter and by outside calls; nothing happens per
			// frame.
			case TYPE_BOSS_BATTLE_3:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Focuses on the object named with id 6, waits for a tap on it, then points at the
			// upgrade button and the unit upgrade button. It then holds for two seconds and zooms
			// back.
			case TYPE_BOSS_BATTLE_4:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 2:
						break;
					case 3:
						break;
					case 4:
						// A tap on the target selects it in DragSystem and forces the sub menu to
						// refresh for it.
						if (checkMouseInputHit(target, Inputs.hits))
						{
							Destroy(bounceArrow);
							SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(target);
							UISystem.instance.subMenu.selectedObj = target;
							UISystem.instance.subMenu.forceUpdate = true;
							incrementPhase();
						}
						break;
					case 5:
						// Polls by name every frame until a button with that name exists, then
						// puts the arrow 100 units above it.
						if (GameObject.Find("Button (upgrade)") != null)
						{
							addBounceArrow(GameObject.Find("Button (upgrade)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 6:
						break;
					case 7:
						// Moving the arrow to the unit upgrade button also asks the sub menu to
						// close.
						if (GameObject.Find("Button (upgradeUnit)") != null)
						{
							Destroy(bounceArrow);
							addBounceArrow(GameObject.Find("Button (upgradeUnit)"), new Vector3(0, 100.0f, 0));
							UISystem.instance.subMenu.forceClose = true;
							incrementPhase();
						}
						break;
					case 8:
						// The setter zeroed the counter when phase 8 began, so the arrow stays for
						// two seconds before removal.
						if (timeFromPrevPhase > 2.0f)
						{
							Destroy(bounceArrow);
							incrementPhase();
						}
						break;
					case 9:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 10:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Focuses on the object named with id 0, waits for a tap, then points in turn at the
			// upgrade, unit upgrade and instant build buttons as each appears, and zooms back.
			case TYPE_LEVELUP:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						if (target == null)
						{
							PHASE = 0;
							return;
						}
						else
						{
							// Pans with factor 4 instead of 5, but completion still follows zoom
							// alone, so the pan is snapped when the zoom settles.
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 4.0f * Time.deltaTime);
							float zoom = 21.0f;
							PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
							if (zoom - 0.2f < PinchView.ZOOM
								&& PinchView.ZOOM < zoom + 0.2f)
							{
								PinchView.ZOOM = zoom;
								SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
								incrementPhase();
							}
						}
						break;
					case 2:
						break;
					case 3:
						if (checkMouseInputHit(target, Inputs.hits))
						{
							Destroy(bounceArrow);
							SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(target);
							UISystem.instance.subMenu.selectedObj = target;
							UISystem.instance.subMenu.forceUpdate = true;
							incrementPhase();
						}
						break;
					case 4:
						if (GameObject.Find("Button (upgrade)") != null)
						{
							addBounceArrow(GameObject.Find("Button (upgrade)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 5:
						break;
					case 6:
						// Closes the sub menu while pointing at the unit upgrade button, as in
						// TYPE_BOSS_BATTLE_4.
						if (GameObject.Find("Button (upgradeUnit)") != null)
						{
							UISystem.instance.subMenu.forceClose = true;
							addBounceArrow(GameObject.Find("Button (upgradeUnit)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 7:
						break;
					case 8:
						break;
					case 9:
						break;
					case 10:
						// Reached through phase 9, whose setter advances straight to 10.
						if (GameObject.Find("Button (instantBuild)") != null)
						{
							addBounceArrow(GameObject.Find("Button (instantBuild)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 11:
						break;
					case 12:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 13:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			case TYPE_STAR_COMMAND_LV_2:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			case TYPE_ALIMENT:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					case 2:
						// Unlike the other focus steps, this retries the alliance hall lookup
						// directly instead of resetting PHASE, and returns until the object
						// exists.
						if (target == null)
						{
							target = GameObject.Find("GameObject (" + TYPE_ALLIANCE_HALL + ")[0]");
							return;
						}
						SceneSystem.WORLD.GetComponent<InertiaPanable>().position = Vector3.Lerp(SceneSystem.WORLD.GetComponent<InertiaPanable>().position, -target.transform.localPosition, 5.0f * Time.deltaTime);
						float zoom = 21.0f;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, zoom, 5.0f * Time.deltaTime);
						if (zoom - 0.2f < PinchView.ZOOM && PinchView.ZOOM < zoom + 0.2f)
						{
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
							PinchView.ZOOM = zoom;
							SceneSystem.WORLD.GetComponent<InertiaPanable>().position = -target.transform.localPosition;
							incrementPhase();
						}
						break;
					case 3:
						if (checkMouseInputHit(target, Inputs.hits))
						{
							Destroy(bounceArrow);
							SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(target);
							UISystem.instance.subMenu.selectedObj = target;
							UISystem.instance.subMenu.forceUpdate = true;
							incrementPhase();
						}
						break;
					case 4:
						// Points at the sos button once it exists; phase 6 then points at the
						// request button and closes the sub menu.
						if (GameObject.Find("Button (sos)") != null)
						{
							addBounceArrow(GameObject.Find("Button (sos)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 5:
						break;
					case 6:
						if (GameObject.Find("Button (sosRequest)") != null)
						{
							UISystem.instance.subMenu.forceClose = true;
							addBounceArrow(GameObject.Find("Button (sosRequest)"), new Vector3(0, 100.0f, 0));
							incrementPhase();
						}
						break;
					case 7:
						break;
					case 8:
						break;
					case 9:
						float defaultSize = PinchView.DEFAULT_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, defaultSize, 5.0f * Time.deltaTime);
						if (defaultSize - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < defaultSize + 0.2f)
						{
							PinchView.ZOOM = defaultSize;
							incrementPhase();
						}
						break;
					case 10:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			case TYPE_VIP_SHORTEN:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			case TYPE_GALAXY_NAVI_FIRST:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			case TYPE_GALAXY_BOSS_NAVI:
				switch (PHASE)
				{
					case 0:
						break;
					case 1:
						GalaxySystem galaxySystem = SceneSystem.WORLD.GetComponent<GalaxySystem>();
						galaxySystem.selectedObj = null;
						galaxySystem.movePosition = target.transform.position;
						galaxySystem.moveAction = true;
						PinchView.ZOOM = PinchView.DEFAULT_ZOOM;
						incrementPhase();
						break;
					case 2:
						break;
					case 3:
						float minZoom = PinchView.MIN_ZOOM;
						PinchView.ZOOM = Mathf.Lerp(PinchView.ZOOM, minZoom, 5.0f * Time.deltaTime);
						if (minZoom - 0.2f < PinchView.ZOOM
							&& PinchView.ZOOM < minZoom + 0.2f)
						{
							PinchView.ZOOM = minZoom;
							incrementPhase();
						}
						break;
					case 4:
						break;
					default:
						Debug.LogError("Invalid Tutorial Phase:" + PHASE);
						break;
				}
				break;
			// Driven entirely by the help window's onClose callback registered in the setter.
			case TYPE_ELEMENT_SYSTEM:
				break;
			default:
				Debug.LogError("Invalid Tutorial TYPE:" + TYPE);
				break;
		}

		// Counted after the step logic, so a phase entered this frame starts at one frame's
		// deltaTime.
		timeFromPrevPhase += Time.deltaTime;
	}

	/// <summary>
	/// Repeats the hand gesture after a 0.5 s pause. It resets the hand sprite to the pose used as
	/// the position tween's from value, then begins the 40° rotation again with a 0.2 s delay. It
	/// is started only from the position tween's callback while _PHASE &lt; 5. The null check
	/// covers the hand being destroyed during the wait, which Unity reports as null.
	/// </summary>
	private IEnumerator handAnime()
	{
		yield return new WaitForSeconds(0.5f);
		if (bounceArrow != null)
		{
			bounceArrow.transform.FindChild("Sprite (hand)").transform.localPosition = new Vector3(-110, -440, 0);
			bounceArrow.transform.FindChild("Sprite (hand)").transform.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
			TweenRotation twr = TweenRotation.Begin(bounceArrow.transform.FindChild("Sprite (hand)").gameObject, 0.3f, Quaternion.AngleAxis(40f, Vector3.forward));
			twr = TweenRotation.Begin(bounceArrow.transform.FindChild("Sprite (hand)").gameObject, 0.3f, Quaternion.AngleAxis(40f, Vector3.forward));
			twr.delay = 0.2f;
		}
	}

	/// <summary>
	/// Entry half of each step: the setter stores the value, runs one-off actions for the current
	/// TYPE and new phase, then zeroes timeFromPrevPhase. Several entries call incrementPhase or
	/// nextTutorial, so one write can pass through several phases or start the next tutorial before
	/// returning. The last phase of every type calls nextTutorial(TYPE), which saves the finished
	/// type.
	/// </summary>
	public int PHASE
	{
		get
		{
			return _PHASE;
		}
		set
		{
			_PHASE = value;
			switch (TYPE)
			{
				case TYPE_GATTLING:
					switch (_PHASE)
					{
						case 0:
							// Looks the structure up by its scene name. If none is found target
							// stays null and Update keeps rewriting phase 0 to retry.
							target = GameObject.Find("GameObject (" + TYPE_GATTLING + ")[1]");
							break;
						case 1:
							// Selects the structure through both DragSystem.SELECTED and its
							// Draggable, so target must be non-null. Update reaches phase 1 only
							// after checking that.
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_GATTLING_MSG_1"), Localizable.parse("TUTORIAL_GATTLING_MSG_2")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							// Undoes the phase-1 selection before the zoom back.
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							// Saves this type to both stores (nextTutorial uses saveType 0) and
							// starts the next queued tutorial or ends the run.
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_MORTAR:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_MORTAR + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_MORTAR_MSG_1"), Localizable.parse("TUTORIAL_MORTAR_MSG_2"),
									Localizable.parse("TUTORIAL_MORTAR_MSG_3")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_DRONEBASE:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_DRONEBASE + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_DRONE_FACTORY_MSG_1"), Localizable.parse("TUTORIAL_DRONE_FACTORY_MSG_2"),
									Localizable.parse("TUTORIAL_DRONE_FACTORY_MSG_3")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_RAIL:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_RAIL + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_RAIL_MSG_1"), Localizable.parse("TUTORIAL_RAIL_MSG_2")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_BEAM:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_BEAM + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_BEAM_MSG_1"), Localizable.parse("TUTORIAL_BEAM_MSG_2"),
									Localizable.parse("TUTORIAL_BEAM_MSG_3")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_LAZER:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_LAZER + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_LASER_MSG_1"), Localizable.parse("TUTORIAL_LASER_MSG_2")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_ALLIANCE_HALL:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (" + TYPE_ALLIANCE_HALL + ")[1]");
							break;
						case 1:
							DragSystem.SELECTED = target;
							target.GetComponent<Draggable>().select();
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_ENEMY_SUPPORT_MSG_1"), Localizable.parse("TUTORIAL_ENEMY_SUPPORT_MSG_2"),
									Localizable.parse("TUTORIAL_ENEMY_SUPPORT_MSG_3")
								}, 0, 1, 0.0f, null, true);
							break;
						case 2:
							target.GetComponent<Draggable>().deselect();
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_CAPITAL_KIND2:
					switch (_PHASE)
					{
						case 0:
							// Blocks other UI until phase 7's forceClearBlockingUI. 101 is the
							// same capital id that hasUnlockCapital checks in checkTutorialType.
							UISystem.pushBlockingUI();
							target = GameObject.Find("GameObject (" + 101 + ")[0]");
							incrementPhase();
							break;
						case 1:
							break;
						case 2:
							CharacterActionable.addCharacterMessagesWithDelay(new string[] { Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_1"), Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_2"), Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_3") }, 0, 2);
							break;
						case 3:
							// Recorded as done before the tap is required, so isExecTutorial
							// already reports it as done if the run stops mid-way. nextTutorial
							// saves it again at the end.
							saveTutorial(TYPE_CAPITAL_KIND2, 0);
							addMessagePanel(Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_3_2"));
							GameObject obj = GameObject.Find("GameObject (" + 101 + ")[0]");
							// The hand is stored in bounceArrow so later Destroy calls remove it.
							// It is built here rather than through addBounceArrow because it
							// follows the capital through CameraTranslatable and gets a
							// rotate-then-move gesture instead of Bouncable.
							bounceArrow = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/Panel (hand)"));
							bounceArrow.transform.parent = GameObject.Find("Panel (uiElements)").transform;
							bounceArrow.AddComponent<CameraTranslatable>().setModeAndTarget(0, obj);
							bounceArrow.transform.FindChild("Sprite (hand)").transform.localPosition += new Vector3(-110, -440, 0);
							bounceArrow.transform.localScale = Vector3.one;
							bounceArrow.name = "Panel (bouncingArrow)";
							bounceArrow.GetComponent<UIPanel>().depth = 6;
							TweenRotation twr = TweenRotation.Begin(bounceArrow.transform.FindChild("Sprite (hand)").gameObject, 0.3f, Quaternion.AngleAxis(40f, Vector3.forward));
							// Chains the gesture: the rotation finishes, then after 0.4 s the hand
							// moves from (-110,-440) to (270,-300), then handAnime repeats it
							// while the phase is below 5.
							EventDelegate.Set(twr.onFinished, () =>
							 {
								 TweenPosition twp = TweenPosition.Begin(bounceArrow.transform.FindChild("Sprite (hand)").gameObject, 0.5f, new Vector3(270, -300, 0));
								 twp.from = new Vector3(-110, -440, 0);
								 twp.delay = 0.4f;
								 EventDelegate.Set(twp.onFinished, () =>
								 {
									 if (_PHASE < 5)
										 StartCoroutine(handAnime());
								 });
							 });
							break;
						case 4:
							break;
						case 5:
							// Phase 5 begins once Update sees the capital selected. The gesture
							// loop stops at its next check of _PHASE.
							Destroy(bounceArrow);
							Destroy(messagePanel);
							CharacterActionable.addCharacterMessagesWithDelay(new string[] { Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_4"), Localizable.parse("TUTORIAL_SHIP_SELECTION_MSG_5") }, 0, 2);
							break;
						case 6:
							break;
						case 7:
							UISystem.forceClearBlockingUI();
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_DRONE_KIND4:
					switch (_PHASE)
					{
						case 0:
							CharacterActionable.addCharacterMessagesWithDelay(new string[] { Localizable.parse("TUTORIAL_DRONE_SELECTION_MSG_1"), Localizable.parse("TUTORIAL_DRONE_SELECTION_MSG_2") }, 0, 2);
							break;
						case 1:
							// The panel stays on screen until phase 2 destroys it.
							addMessagePanel(Localizable.parse("TUTORIAL_DRONE_SELECTION_MSG_2_2"));
							break;
						case 2:
							Destroy(messagePanel);
							CharacterActionable.addCharacterMessagesWithDelay(new string[] { Localizable.parse("TUTORIAL_DRONE_SELECTION_MSG_3"), Localizable.parse("TUTORIAL_DRONE_SELECTION_MSG_4") }, 0, 1);
							break;
						case 3:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_PVP:
					switch (_PHASE)
					{
						case 0:
							// Uses Unity's object truthiness. A missing or destroyed target leaves
							// the tutorial at phase 0 with no arrow until something outside
							// advances it.
							if (target)
							{
								addBounceArrow(target, new Vector3(0, -100.0f, 0));
								incrementPhase();
							}
							break;
						case 1:
							break;
						case 2:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_FIRST_PVP_MSG_1"), Localizable.parse("TUTORIAL_FIRST_PVP_MSG_2"),
									Localizable.parse("TUTORIAL_FIRST_PVP_MSG_3")
								});
							break;
						case 3:
							break;
						case 4:
							Destroy(bounceArrow);
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_GALAXY_NAVI:
					switch (_PHASE)
					{
						case 0:
							if (target)
							{
								addBounceArrow(target, new Vector3(0, -100.0f, 0));
								incrementPhase();
							}
							break;
						case 1:
							break;
						case 2:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_RESOURCE_BASE_MSG_1"), Localizable.parse("TUTORIAL_RESOURCE_BASE_MSG_2")
								});
							break;
						case 3:
							break;
						case 4:
							Destroy(bounceArrow);
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_BOSS_BATTLE_3:
					switch (_PHASE)
					{
						case 0:
							// Saved at entry, so the tutorial counts as done even if the phase-1
							// view switch never happens.
							saveTutorial(TYPE_BOSS_BATTLE_3, 0);
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_5"), Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_7")
								}, 0, 2, 1.0f);
							break;
						case 1:
							// Leaves the galaxy view. When checkTutorialType queued
							// TYPE_BOSS_BATTLE_4 in its galaxy branch, that type runs next.
							gameObject.GetComponent<GalaxySystem>().switchView(false);

							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_BOSS_BATTLE_4:
					switch (_PHASE)
					{
						case 0:
							UISystem.pushBlockingUI();
							target = GameObject.Find("GameObject (" + 6 + ")[0]");
							incrementPhase();
							break;
						case 1:
							break;
						case 2:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_8"), Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_9")
								}, 0, 1, 1.0f);
							break;
						case 3:
							// Points at the target and advances at once, so phase 4's tap wait
							// begins within this same write.
							addBounceArrow(target, new Vector3(0, -100.0f, 0));
							incrementPhase();
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7:
							break;
						case 8:
							// Saved once the unit upgrade step is reached; the completion save in
							// phase 10 repeats it.
							saveTutorial(TYPE_BOSS_BATTLE_4, 0);
							break;
						case 9:
							break;
						case 10:
							Destroy(bounceArrow);
							UISystem.forceClearBlockingUI();
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_LEVELUP:
					switch (_PHASE)
					{
						case 0:
							target = GameObject.Find("GameObject (0)[0]");
							UISystem.pushBlockingUI();
							incrementPhase();
							break;
						case 1:
							break;
						case 2:
							CharacterActionable.addCharacterMessagesWithDelay(Localizable.parse("TUTORIAL_MSG_SCENE_08_05"));
							// The arrow sits 100 units below the focused object and stays until
							// phase 8 removes it.
							addBounceArrow(target, new Vector3(0, -100.0f, 0));
							break;
						case 3:
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7:
							break;
						case 8:
							// Saves early, points the sub menu back at target and removes the
							// arrow; Update has no work in phase 8.
							saveTutorial(TYPE_LEVELUP, 0);
							CharacterActionable.addCharacterMessagesWithDelay(Localizable.parse("TUTORIAL_MSG_SCENE_08_06"), 0, 1, 1.0f);
							UISystem.instance.subMenu.selectedObj = target;
							UISystem.instance.subMenu.forceUpdate = true;
							Destroy(bounceArrow);
							break;
						case 9:
							// Pass-through step: moves on to 10 at once, where Update waits for
							// the instant build button.
							incrementPhase();
							break;
						case 10:
							break;
						case 11:
							break;
						case 12:
							break;
						case 13:
							UISystem.instance.subMenu.forceClose = true;
							Destroy(bounceArrow);
							UISystem.forceClearBlockingUI();
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_STAR_COMMAND_LV_2:
					switch (_PHASE)
					{
						case 0:
							CharacterActionable.addCharacterMessagesWithDelay(new string[] { Localizable.parse("TUTORIAL_MSG_SCENE_09_01"), Localizable.parse("TUTORIAL_MSG_SCENE_09_02"), Localizable.parse("TUTORIAL_MSG_SCENE_09_03") }, 0, 2);
							break;
						case 1:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_ALIMENT:
					switch (_PHASE)
					{
						case 0:
							UISystem.pushBlockingUI();
							target = GameObject.Find("GameObject (" + TYPE_ALLIANCE_HALL + ")[0]");
							// Opens the alliance request window for the tutorial. The target here
							// carries suffix [0], not the [1] used by TYPE_ALLIANCE_HALL.
							UIAliment.openTutorial();
							break;
						case 1:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_1"), Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_2")
								});
							break;
						case 2:
							break;
						case 3:
							// Entered when Update finishes the phase-2 focus, so the arrow appears
							// as soon as the camera settles.
							addBounceArrow(target, new Vector3(0, -100.0f, 0));
							break;
						case 4:
							break;
						case 5:
							break;
						case 6:
							break;
						case 7:
							break;
						case 8:
							Destroy(bounceArrow);
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_3"), Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_4"),
									Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_5"), Localizable.parse("TUTORIAL_ALLIANCE_REQUEST_MSG_6"),
								});
							break;
						case 9:
							break;
						case 10:
							UISystem.instance.subMenu.forceClose = true;
							UISystem.forceClearBlockingUI();
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_ELEMENT_SYSTEM:
					// Only phases 0 and 1 are handled; other values fall through silently, with no
					// error log. TYPE_VIP_SHORTEN below does the same.
					switch (PHASE)
					{
						case 0:
							// Advances when the help window closes. The handler goes through the
							// static incrementPhase, so it has no effect if this component is
							// already destroyed.
							UIElementHelp.open().onClose += () =>
							{
								incrementPhase();
							};
							break;
						case 1:
							nextTutorial(TYPE);
							break;
					}
					break;
				case TYPE_VIP_SHORTEN:
					switch (_PHASE)
					{
						case 0:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_VIP_MSG_1"), Localizable.parse("TUTORIAL_VIP_MSG_2"),
									Localizable.parse("TUTORIAL_VIP_MSG_3"), Localizable.parse("TUTORIAL_VIP_MSG_4")
								});
							break;
						case 1:
							nextTutorial(TYPE);
							break;
					}
					break;
				case TYPE_GALAXY_NAVI_FIRST:
					switch (_PHASE)
					{
						case 0:
							CharacterActionable
								.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_MAP_INTRODUCTION_MSG_1"), Localizable.parse("TUTORIAL_MAP_INTRODUCTION_MSG_2"),
									Localizable.parse("TUTORIAL_MAP_INTRODUCTION_MSG_3")
								});
							break;
						case 1:
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				case TYPE_GALAXY_BOSS_NAVI:
					switch (_PHASE)
					{
						case 0:
							if (target)
							{
								addBounceArrow(target, new Vector3(0, -100.0f, 0));
								incrementPhase();
							}
							break;
						case 1:
							break;
						case 2:
							CharacterActionable.addCharacterMessagesWithDelay(new string[]
								{
									Localizable.parse("TUTORIAL_SHIP_BATTLE_MSG_1"), Localizable.parse("TUTORIAL_SHIP_BATTLE_MSG_2"), Localizable.parse("TUTORIAL_SHIP_BATTLE_MSG_3")
								});
							break;
						case 3:
							break;
						case 4:
							Destroy(bounceArrow);
							nextTutorial(TYPE);
							break;
						default:
							Debug.LogError("Invalid Tutorial Phase:" + _PHASE);
							break;
					}
					break;
				default:
					Debug.LogError("Invalid Tutorial TYPE:" + TYPE);
					break;
			}

			// Zeroed after all nested phase writes, so the timer counts from the last entry made
			// in this call chain.
			timeFromPrevPhase = 0.0f;
		}
	}

	/// <summary>
	/// Static entry point that advances the current tutorial by one phase and runs the next setter
	/// entry. It is ignored when there is no live instance or nothing has started. It does not
	/// check TYPE, so a call meant for one tutorial advances whichever tutorial is current.
	/// </summary>
	public static void incrementPhase()
	{
		if (instance == null)
		{
			return;
		}
		if (!instance.isPlaying)
		{
			return;
		}
		instance.PHASE += 1;
	}

	/// <summary>
	/// Finishes currentType, saving it to both stores unless it is TYPE_NONE, and starts the next
	/// queued type at phase 0. With an empty queue it destroys the component. Unity defers that
	/// destruction to the end of the frame, so a calling Update still completes.
	/// </summary>
	public void nextTutorial(int currentType = TYPE_NONE)
	{
		if (currentType != TYPE_NONE)
		{
			saveTutorial(currentType);
		}
		if (tutorialQueue.Count <= 0)
		{
			Destroy(this);
			return;
		}
		isPlaying = true;
		// isPlaying must already be true before PHASE = 0, because several phase-0 entries call
		// incrementPhase immediately.
		TYPE = tutorialQueue.Dequeue();
		PHASE = 0;
	}

	/// <summary>
	/// True when the galaxy view opens on start or is already showing. Whenever OPEN_ON_START is
	/// false it needs a GalaxySystem on this GameObject, because the component is read without a
	/// null check.
	/// </summary>
	private bool isGalaxyScene()
	{
		GalaxySystem galaxySystem = gameObject.GetComponent<GalaxySystem>();
		return GalaxySystem.OPEN_ON_START || galaxySystem.viewGalaxy;
	}

	/**
	 * @param queue 실행시킬 튜토리얼의 큐
	 */
	public void checkTutorialType(Queue<int> queue)
	{
		// Picks tutorials from the scene flags and from what isExecTutorial does not yet report as
		// done; enqueue order is play order. In the home scene outside tutorial and visit mode,
		// the galaxy view may queue the boss tutorials, and otherwise the base checks below run.
		if (SceneSystem.isHome && !SceneSystem.isTutorial && !SceneSystem.isVisit)
		{
			if (isGalaxyScene())
			{
				// In this branch TYPE_BOSS_BATTLE_4 is queued only together with
				// TYPE_BOSS_BATTLE_3, so it runs right after BOSS_3 switches the view away from
				// the galaxy.
				if (!isExecTutorial(TYPE_BOSS_BATTLE_3) && SceneSystem.DATA.getLockedCapitals() > 0)
				{
					queue.Enqueue(TYPE_BOSS_BATTLE_3);
					if (!isExecTutorial(TYPE_BOSS_BATTLE_4))
					{
						queue.Enqueue(TYPE_BOSS_BATTLE_4);
					}
				}
			}
			else
			{
				if (!isExecTutorial(TYPE_BOSS_BATTLE_4) && SceneSystem.DATA.getLockedCapitals() > 0)
				{
					queue.Enqueue(TYPE_BOSS_BATTLE_4);
				}

				if (SceneSystem.DATA.hasUnlockCapital(101) && !isExecTutorial(TYPE_CAPITAL_KIND2))
				{
					queue.Enqueue(TYPE_CAPITAL_KIND2);
				}
				if (SceneSystem.DATA.didBuildAllianceHall() && UIAllianceSystem.checkIsInAlliance() && !isExecTutorial(TYPE_ALIMENT))
				{
					queue.Enqueue(TYPE_ALIMENT);
				}
				if (!SceneSystem.DATA.vipSystem.checkCoolTime(VipShortenMode.Construction) && !isExecTutorial(TYPE_VIP_SHORTEN))
				{
					queue.Enqueue(TYPE_VIP_SHORTEN);
				}
				if (SceneSystem.DATA.elementSystem.existElementRefinery() && !isExecTutorial(TYPE_ELEMENT_SYSTEM))
				{
					queue.Enqueue(TYPE_ELEMENT_SYSTEM);
				}
			}
		}
		// Independent of the home block above; if both sets of flags hold, both blocks add to the
		// queue.
		if (SceneSystem.isBattle && !SceneSystem.isTutorial && !SceneSystem.isReplay && !SceneSystem.isTitanAssault)
		{
			UnlockDroneTableData tableData = SceneSystem.DATA.getUnlockDroneTable(DroneRoleType.Melee);
			// More than three unlocked melee drones, that is four or more, queues the drone
			// tutorial first.
			if (!isExecTutorial(TYPE_DRONE_KIND4) && tableData.getUnlockDroneCount() > 3)
			{
				queue.Enqueue(TYPE_DRONE_KIND4);
			}
			// Structure tutorials follow in this fixed order. Each is queued only when a finished
			// structure of that id appears in the layout read by getStructureExist with its
			// default player type 2.
			if (!isExecTutorial(TYPE_GATTLING) && getStructureExist(TYPE_GATTLING))
			{
				queue.Enqueue(TYPE_GATTLING);
			}
			if (!isExecTutorial(TYPE_MORTAR) && getStructureExist(TYPE_MORTAR))
			{
				queue.Enqueue(TYPE_MORTAR);
			}
			if (!isExecTutorial(TYPE_DRONEBASE) && getStructureExist(TYPE_DRONEBASE))
			{
				queue.Enqueue(TYPE_DRONEBASE);
			}
			if (!isExecTutorial(TYPE_RAIL) && getStructureExist(TYPE_RAIL))
			{
				queue.Enqueue(TYPE_RAIL);
			}
			if (!isExecTutorial(TYPE_BEAM) && getStructureExist(TYPE_BEAM))
			{
				queue.Enqueue(TYPE_BEAM);
			}
			if (!isExecTutorial(TYPE_LAZER) && getStructureExist(TYPE_LAZER))
			{
				queue.Enqueue(TYPE_LAZER);
			}
			if (!isExecTutorial(TYPE_ALLIANCE_HALL) && getStructureExist(TYPE_ALLIANCE_HALL))
			{
				queue.Enqueue(TYPE_ALLIANCE_HALL);
			}
		}
	}

	/// <summary>
	/// Tells whether a layout entry with the given id exists for player type 1 or 2; any other type
	/// logs an error and returns false. The id set comes from dataList[playerType][0]["layout"] on
	/// the first call for that type and is cached in existingStructures, so later calls ignore
	/// layout changes.
	/// </summary>
	private bool getStructureExist(int id, int playerType = 2)
	{
		int dataTableIndex;
		if (playerType == 1)
		{
			dataTableIndex = 0;
		}
		else if (playerType == 2)
		{
			dataTableIndex = 1;
		}
		else
		{
			Debug.LogError("Invalid player type");
			return false;
		}
		if (existingStructures[dataTableIndex] == null)
		{
			existingStructures[dataTableIndex] = new List<int>();
			JSONNode layoutData = SceneSystem.DATA.dataList[playerType][0]["layout"];
			for (int i = 0; i < layoutData.Count; i++)
			{
				// In SimpleJSON a missing key yields a node that compares equal to null, so
				// entries without an id are logged and skipped.
				if (layoutData[i]["id"] == null)
				{
					Debug.LogWarning("Null player layout data");
					Debug.Log(layoutData[i].ToString());
					continue;
				}
				// Skips a level-1 entry whose built time is not yet in the past. A level-1 entry
				// with no built field, or an entry at any higher level, counts as existing.
				if (layoutData[i]["level"].AsInt == 1 && layoutData[i]["built"] != null
					&& !TimeSystem.timeInPast(layoutData[i]["built"]))
				{ //in progress structures
					Debug.Log("Level 1 and not built");
					continue;
				}
				int id2 = layoutData[i]["id"].AsInt;
				if (!existingStructures[dataTableIndex].Contains(id2))
				{
					existingStructures[dataTableIndex].Add(id2);
				}
			}
		}
		return existingStructures[dataTableIndex].Contains(id);
	}

	/// <summary>
	/// Records a tutorial as done under prefix + type. saveType 0 writes both the local
	/// EncryptedPlayerPrefs flag and the player data through SceneSystem.DATA; 1 writes only the
	/// local flag and 2 only the player data. Any other value writes nothing.
	/// </summary>
	public static void saveTutorial(int type, int saveType = 0)
	{
		if (saveType == 0 || saveType == 1)
		{
			EncryptedPlayerPrefs.SetInt(prefix + type, 1);
		}
		if (saveType == 0 || saveType == 2)
		{
			SceneSystem.DATA.saveTutorial(prefix + type);
		}
	}

	/// <summary>
	/// Reports whether a tutorial counts as done: a record in either store is enough, and it is
	/// copied into the store that lacks it. For type 1005, no local key but a "tutorial_1005" entry
	/// in player data sets the local key and returns true. A local key but no entry saves to player
	/// data and returns true. Neither record returns false.
	/// </summary>
	public static bool isExecTutorial(int type)
	{
		if (!EncryptedPlayerPrefs.HasKey(prefix + type))
		{
			if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["tutorial"][prefix + type] == null)
			{//is not exec tutorial
				return false;
			}
			else
			{
				saveTutorial(type, 1);
			}
		}
		else if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["tutorial"][prefix + type] == null)
		{//server bug
			saveTutorial(type, 2);
		}
		return true;
	}

	/// <summary>
	/// Replaces the current pointer with a new bouncing arrow on parentObject and returns it; a
	/// null parent only logs and returns null, leaving the old arrow in place. For layer 8 the
	/// arrow becomes a child placed at location. For layer 9 it sits under the UI elements panel,
	/// follows the object through CameraTranslatable, and location shifts its back-arrow sprite. On
	/// other layers no parent or position is set.
	/// </summary>
	private GameObject addBounceArrow(GameObject parentObject, Vector3 location)
	{
		if (parentObject == null)
		{
			Debug.LogWarning("addBounceArrow returned null");
			return null;
		}
		Destroy(bounceArrow);
		bounceArrow = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/Panel (bouncingArrow)"));
		switch (parentObject.layer)
		{
			case 8:
				bounceArrow.transform.parent = parentObject.transform;
				bounceArrow.transform.localPosition = location;
				break;
			case 9:
				bounceArrow.transform.parent = GameObject.Find("Panel (uiElements)").transform;
				CameraTranslatable ct = bounceArrow.AddComponent<CameraTranslatable>();
				ct.setModeAndTarget(0, parentObject);
				bounceArrow.transform.FindChild("Sprite (backArrow)").transform.localPosition += location;
				break;
		}
		bounceArrow.transform.localScale = Vector3.one;
		bounceArrow.name = "Panel (bouncingArrow)";
		// Bouncable goes on the first child, so the prefab's child order matters.
		bounceArrow.transform.GetChild(0).gameObject.AddComponent<Bouncable>();
		bounceArrow.GetComponent<UIPanel>().depth = 6;
		return bounceArrow;
	}
	/// <summary>
	/// Shows message in a new panel under the "UI" object, replacing any previous one, with its
	/// alpha tween disabled so it does not run.
	/// </summary>
	private void addMessagePanel(string message)
	{
		Destroy(messagePanel);
		messagePanel = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/Panel (message)"));
		messagePanel.transform.parent = GameObject.Find("UI").transform;
		messagePanel.transform.localPosition = new Vector3(0, 0, 0);
		messagePanel.transform.localScale = Vector3.one;
		messagePanel.name = "Panel (message)";
		messagePanel.GetComponent<UIPanel>().depth = 0;
		messagePanel.GetComponentInChildren<UILabel>().text = message;
		messagePanel.GetComponent<TweenAlpha>().enabled = false;
	}

	/// <summary>
	/// Returns obj while Inputs.mouseDown is set and one of the hits belongs to obj's collider;
	/// otherwise it returns null. Callers use the result as a bool through Unity's object
	/// conversion. Hits without a collider are skipped, and a null obj never matches.
	/// </summary>
	private GameObject checkMouseInputHit(GameObject obj, RaycastHit[] hits)
	{
		GameObject result = null;
		if (Inputs.mouseDown)
		{
			if (hits == null)
			{
				return null;
			}
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider == null)
				{
					continue;
				}
				if (hits[i].collider.gameObject.Equals(obj))
				{
					result = hits[i].collider.gameObject;
					break;
				}
			}
		}
		return result;
	}
}
