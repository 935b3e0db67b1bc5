/*
 * Builds the scene's structures from loaded layout data when the scene starts, then notifies
 * listeners. Awake registers the component as the static instance. Start runs the createLayout
 * coroutine, which picks a data segment by scene mode, filters the layout entries and adds one
 * Warpable component per remaining entry to the world object. It then waits for those warps and
 * for dock ship numbers to be assigned. After the coroutine ends, Start fires onLayoutFinished and
 * sets isCreatedLayout, and in the home scene Update later removes stored structure damages.
 */
using UnityEngine;
using System.Collections;

using SimpleJSON;

public class LayoutSystem : MonoBehaviour {
    public static LayoutSystem instance = null;
    public event System.Action onLayoutFinished;

    private bool requestRemoveDamages = false;

    public bool isCreatedLayout = false;
    public bool isAsync = true;

    private void Awake() {
        instance = this;
    }

    void OnDestroy() {
        if(instance == this) {
            instance = null;
        }
    }
    
    private IEnumerator Start() {        
        yield return StartCoroutine(createLayout());
        if(onLayoutFinished != null) {
            onLayoutFinished();
            // Clearing the event after firing means each handler runs at most once, and handlers
            // added afterwards are never called from here.
            onLayoutFinished = null;
        }
        isCreatedLayout = true;
    }

    private void Update() {
        // The flag is set at the end of createLayout, and damages are removed only once no
        // Warpable instances remain.
        if(requestRemoveDamages && Warpable.instanceCount <= 0) {
            requestRemoveDamages = false;
            SceneSystem.DATA.removeStructureDamages();
        }
    }

    private IEnumerator createLayout() {        
        DataSystem data = SceneSystem.DATA;
        if(data == null) {
            Debug.LogWarning("Data has not been loaded");
            yield break;
        }

        // Battle or visit scenes read segment 2 and home reads segment 1. Because isBattle and
        // isVisit are checked first, they take priority over isHome, and any other mode also falls
        // back to segment 1.
        int dataSegment = 1;
        if(SceneSystem.isBattle || SceneSystem.isVisit) {
            dataSegment = 2;
        }
        else if(SceneSystem.isHome) {
            dataSegment = 1;
        }

        int count = data.dataList[dataSegment][0]["layout"].Count;
        for(int i = 0; i < count; ++i) {
            // The yield comes before the filtering, so with isAsync each entry costs one frame,
            // even the ones that are skipped.
            if(isAsync) { yield return null; }
            int index = i;
            int id = data.dataList[dataSegment][0]["layout"][i]["id"].AsInt;
            int structureType = Status.getIDType(id);
            // Entries of types 3, 4 and 8 get no Warpable at all.
            if(structureType == 4 || structureType == 8) {
                continue;
            }
            else if(structureType == 3) {
                continue;
            }
                
            // Layout coordinates are stored relative to the world object, so its local position is
            // added to place them.
            float x = data.dataList[dataSegment][0]["layout"][i]["x"].AsFloat + SceneSystem.WORLD.transform.localPosition.x;
            float z = data.dataList[dataSegment][0]["layout"][i]["z"].AsFloat + SceneSystem.WORLD.transform.localPosition.z;

            if(SceneSystem.isBattle) {
                // Of the capitals, only the enemy's boss takes part in the battle.
                if((id == 100 || id == 101 || id == 102 || id == 103 || id == 104) && id != data.dataList[dataSegment][0]["boss"].AsInt) {
                    continue;
                }

                if(id == 6) {
                    continue;
                }

                if(!SceneSystem.isTutorial) {
                    int level = data.dataList[dataSegment][0]["layout"][i]["level"].AsInt;
                    string built = data.dataList[dataSegment][0]["layout"][i]["built"].ToString();
                    // In a non-tutorial battle, a level-1 entry whose built time is not yet in the
                    // past is left out.
                    if(level == 1 && !TimeSystem.timeInPast(built)) {
                        // This means we failed to build it!
                        continue;
                    }
                }
                
                if(DamageBaseSystem.instance != null) {
                    // The damage wait is added before the Titan Assault check, so structures later
                    // found destroyed still count towards it.
                    DamageBaseSystem.instance.totalDamageWait += DamageBaseSystem.getStructureDamgeWait(id);
                }

                if(SceneSystem.isTitanAssault) {
                    string _id = data.dataList[dataSegment][0]["layout"][i]["_id"].ToString();

                    bool destroyed = false;
                    // The first damage record whose _id string matches decides the outcome, and a
                    // realHealth of zero or less marks the structure as destroyed. A destroyed
                    // structure is registered at its position instead of being warped in.
                    if(data.dataList[dataSegment][0]["damages"] != null) {
                        JSONNode damages = data.dataList[dataSegment][0]["damages"];
                        for(int j = 0; j < damages.Count; ++j) {
                            if(damages[j]["_id"].ToString() == _id) {
                                float health = damages[j]["realHealth"].AsFloat;
                                if(health <= 0.0f) {
                                    destroyed = true;
                                }
                                break;
                            }
                        }
                    }

                    if(destroyed) {
                        SceneSystem.addDestroyedStructure(id, new Vector3(x, 0.0f, z));
                        continue;
                    }
                }
            }

            // Home places player structures, and every other scene places enemy ones.
            int alliance = Status.TYPE_PLAYER;
            if(SceneSystem.isHome) {
                alliance = Status.TYPE_PLAYER;
            }
            else {
                alliance = Status.TYPE_ENEMY;
            }

            Warpable warpable = SceneSystem.WORLD.AddComponent<Warpable>();
            // index is the position in the full layout list, so skipped entries leave gaps: if
            // only entries 0 and 2 are kept, shipIndex is 0 and 2. The uniqueID is set only in
            // replay mode.
            warpable.uniqueID = ReplaySystem.mode != ReplaySystem.Mode.NONE ? index.ToString() : string.Empty;
            warpable.shipIndex = index;
            warpable.shipID = id;
            warpable.shipAlliance = alliance;
            warpable.location = new Vector3(x, 0, z);
        }

        while(Warpable.instanceCount > 0) {
            yield return null;
        }

        // We are waiting for the right ship to show up!
        foreach(var dp in FindObjectsOfType(typeof(DockPositionable))) {
            // The null check covers a DockPositionable destroyed while waiting. Each one is
            // awaited in turn until its shipNumber is no longer -1.
            while(((DockPositionable)dp) != null && ((DockPositionable)dp).shipNumber == -1) {
                yield return null;
            }
        }

        if(ShipSelectable.instance != null) {
            ShipSelectable.instance.refresh();
        }

        if(ReplaySystem.mode != ReplaySystem.Mode.NONE) {
            // The full layout count is passed, skipped entries included.
            ReplaySystem.setGenerateUniqueID(count);
        }

        // This reads the Player data segment directly, independent of dataSegment.
        if(SceneSystem.isHome && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["damages"] != null) {
            requestRemoveDamages = true;
        }
    }
}
