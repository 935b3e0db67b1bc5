/*
 * Applies damage to a base object whenever one of its tracked structures is destroyed. Start
 * launches a coroutine that waits for the layout, finds the base if none is assigned, and collects
 * each HealthSystem object whose Status id has a nonzero wait. Update stays idle until
 * didSetStructures is true. Each frame after that, it drops destroyed entries, damages the base by
 * each lost structure's share of totalDamageWait, and makes the base shake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageBaseSystem : MonoBehaviour
{
    /// <summary>
    /// damageWait also serves as this structure's weight in the damage share.
    /// </summary>
    public struct Structure                     // 建物
    {
        public GameObject gameObject;           // 本体
        public float      damageWait;           // ダメージを与える間隔(秒)
    }

    public static DamageBaseSystem instance = null;           // インスタンス

    public    GameObject        baseObject;     // 基地を表すオブジェクト
    public    float             baseMaxHealth;  // 基地オブジェクトの最大HP
    public    float             totalDamageWait;// ダメージを与える間隔(秒)の合計
    public    bool              didSetStructures;   // 建物一覧を作成した（ときにtrue）
    public    List<Structure>   structures = new List<Structure>();   // 建物一覧

    // 建物が基地に与えるダメージの間隔を取得
    public static float getStructureDamgeWait(int id)
    {
        // 攻撃
        if(id == 502 || id == 503 || id == 504) return  5.0f;

        // 特殊
        if(id == 2  || id == 3  || id == 4 || id == 14 || id == 15 || id == 16 ||
           id == 5  || id == 7  || id == 8 || id == 9 ||
           id == 24 || id == 25 || id == 26 || 
           id == 53 || id == 13 || id == 58 || id == 700) return 1.0f;

        // ダメージを与えない
        return 0.0f;
    }

    // Awake
    void Awake() { instance = this; }
    public void OnDestroy() { 
        if(instance == this) instance = null;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(setStructureList());
    }

    // Update is called once per frame
    void Update()
    {
        if( !didSetStructures ) return;

        int i = 0;
        bool didDestroyed = false;
        while (i < structures.Count)
        {
            // Unity's equality operator reports a destroyed GameObject as null.
            if (structures[i].gameObject == null) // この建物が破壊されたとき
            {
                if (baseObject != null)
                {
                    // Example: baseMaxHealth 100, damageWait 5, totalDamageWait 10 gives 100 * 0.8
                    // * 5 / 10 = 40. If totalDamageWait equals the sum of all waits, losing every
                    // structure deals 80% of max health.
                    float dmg = baseMaxHealth * 0.8f * structures[i].damageWait / totalDamageWait;
                    baseObject.GetComponent<HealthSystem>().takeDamage(dmg, true);
                    didDestroyed = true;
                }

                // The entry is removed even when there is no base, so it is never counted twice.
                structures.RemoveAt(i);
            }
            else
            {
                // Advance only when nothing was removed, because RemoveAt shifts the next entry
                // into slot i.
                ++i;
            }
        }

        // 一つでも破壊されたら
        if( didDestroyed && baseObject != null ) {
            // Adds one Shakable per frame with a loss, however many structures fell that frame.
            Shakable shakable = baseObject.AddComponent<Shakable>();
            shakable.strength = 0.1f;
        }
    }

    /// <summary>
    /// The first name found, in this fixed order, wins.
    /// </summary>
    private GameObject findBaseObject()
    {
        // 建物検索
        GameObject ret = null;

        // プレイヤー
        ret = GameObject.Find ("GameObject (" + 0 + ")[" + 1 + "]");
        if (ret != null) return ret;

        // AI1
        ret = GameObject.Find ("GameObject (" + 500 + ")[" + 1 + "]");
        if (ret != null) return ret;

        // AI2
        ret = GameObject.Find ("GameObject (" + 501 + ")[" + 1 + "]");
        if (ret != null) return ret;

        return null;
    }

    // 建物一覧のセット
    private IEnumerator setStructureList()
    {
        // 建物配置待機
        yield return new WaitForSeconds(0.5f );
        while(LayoutSystem.instance.isCreatedLayout == false ) {
            yield return null;
        }

        // 基地を表すオブジェクトが設定されていないとき、探してセットする
        if( baseObject == null ) {
            baseObject = findBaseObject();
            // Exiting here leaves didSetStructures false, so Update never processes structures.
            if (baseObject == null) yield break;    // 見つからなかった
            // Only a base found here reads maxHealth; an assigned base keeps the existing
            // baseMaxHealth.
            baseMaxHealth = baseObject.GetComponent<HealthSystem>().maxHealth;
        }

        // オブジェクトから取得
        HealthSystem[] healthSystems = FindObjectsOfType(typeof(HealthSystem)) as HealthSystem[];
        Status status = null;

        // 設定クリア
        structures.Clear();
        for(int i = 0; i < healthSystems.Length; ++i ) {
            status = healthSystems[i].GetComponent<Status>();
            if( 0.0f < getStructureDamgeWait((int)status.id) ) {
                Structure structure;
                structure.gameObject = healthSystems[i].gameObject;
                structure.damageWait = getStructureDamgeWait( (int)status.id );

                structures.Add(structure);
            }
        }
        // Set last, so Update never sees a half-built list.
        didSetStructures = true;
    }
}
