/*
 * Turns a ship's engine effect on while the ship moves and off while it stands still, in one of
 * two modes picked by useThruster. In thruster mode, Start spawns a thruster effect under the
 * first thruster point of a child StructureMesh, and Update plays or stops its particles as this
 * object's local position changes or holds. In the other mode, the ParticleSystem on this object
 * emits only on frames where the parent's local position changed, and only for a capital ID. Both
 * modes compare against shipPosition, which Start seeds and Update refreshes.
 */
using UnityEngine;

public class EngineEffect : MonoBehaviour
{
    public bool useThruster = false;
    private GameObject engineParticleSystem;
    private ParticleSystem engineParticleEmitter;
    /// <summary>
    /// Last local position seen: this object's in thruster mode, the parent's otherwise.
    /// </summary>
    Vector3 shipPosition = Vector3.zero;
    /// <summary>
    /// Stays -1 unless Start finds a Status on the parent.
    /// </summary>
    int id = -1;
    public bool allowEmission = true;

    private GameObject thruster;
    /// <summary>
    /// True while the thruster particles are playing, so play and stop run only on transitions, not
    /// every frame.
    /// </summary>
    bool playThruster = false;

    // Use this for initialization
    void Start()
    {
        if (useThruster)
        {
            // Seeding the baseline here keeps the first Update from counting as movement.
            shipPosition = this.gameObject.transform.localPosition;

            StructureMesh mesh = GetComponentInChildren<StructureMesh>();
            if (mesh != null && mesh.thruster != null && mesh.thruster.Length > 0)
            {
                thruster = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Battle/Eff_Battle_Thruster", AssetSystem.LoadAssetMode.RESOURCES));
                thruster.transform.parent = mesh.thruster[0].transform;
                thruster.transform.ResetLocalRTS();
                // Stopped at once so the thruster stays dark until movement is seen.
                if (thruster.GetComponent<EffectControllable>() != null)
                {
                    thruster.GetComponent<EffectControllable>().stopParticles();
                }
            }
            playThruster = false;
        }
        else
        {
            engineParticleSystem = this.gameObject;
            // This mode needs a parent, whose position stands for the ship's.
            shipPosition = this.gameObject.transform.parent.localPosition;
            engineParticleEmitter = this.gameObject.GetComponent<ParticleSystem>();
            engineParticleEmitter.enableEmission = false;
            Status status = this.transform.parent.gameObject.GetComponent<Status>();
            if (status != null)
            {
                id = (int)status.id;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (useThruster)
        {
            // E.g. the object moves to (0,0,1): particles start. Next frame it is still at
            // (0,0,1): they stop.
            if (shipPosition != this.gameObject.transform.localPosition)
            {
                shipPosition = this.gameObject.transform.localPosition;
                if (useThruster && !playThruster)
                {
                    if (thruster != null && thruster.GetComponent<EffectControllable>() != null)
                    {
                        thruster.GetComponent<EffectControllable>().playParticles();
                    }
                    playThruster = true;
                }
            }
            else
            {
                if (useThruster && playThruster)
                {
                    if (thruster != null && thruster.GetComponent<EffectControllable>() != null)
                    {
                        thruster.GetComponent<EffectControllable>().stopParticles();
                    }

                    playThruster = false;
                }
            }
        }
        else
        {
            // Non-capital IDs return here, leaving emission as Start left it.
            if (Status.getIDType(id) != Status.ID_TYPE_CAPITAL)
            {
                return;
            }

            if (engineParticleSystem == null)
            {
                return;
            }

            if (engineParticleEmitter == null)
            {
                Debug.Log("No emitter");
                return;
            }

            if (!allowEmission)
            {
                engineParticleEmitter.enableEmission = false;
                return;
            }

            // Emission stays on only for frames in which the parent actually moved.
            if (shipPosition != this.gameObject.transform.parent.transform.localPosition)
            {
                shipPosition = this.gameObject.transform.parent.transform.localPosition;
                engineParticleEmitter.enableEmission = true;
            }
            else
            {
                engineParticleEmitter.enableEmission = false;
            }
        }
    }
}
