/*
 * Temporarily boosts the movement speed and attack of the object it is added to by the multipliers
 * in speed and attack. It also attaches a Rage Field effect and, after duration seconds, restores
 * the stored values and removes both the effect and itself. Start applies the boost once and
 * Update counts time until expiry, so the multipliers and duration must be set before the first
 * frame.
 */
using UnityEngine;

public class RageEnhanceable : MonoBehaviour {
    /** 存在時間 */
    public float duration;
    /** 攻撃力の倍率 */
    public float attack;
    /** 速度の倍率 */
    public float speed;

    /** 元の攻撃力 */
    public float originalAttack;
    /** 元の速度 */
    public float originalSpeed;

    /** 持続時間 */
    private float time;
    /** 有効状態がなんからフラグ */
    private bool isActive;

    /** Rage Fieldのエフェクト */
    private GameObject effectMesh;

    void Start () {
        // 持続時間初期化
        time = 0;

        // Activate
        isActive = true;
    
        // 移動系ステータスの変更
        Movable movable = gameObject.GetComponent<Movable>();
        if (movable != null) {
            originalSpeed = movable.speed;
            // Speed 10 with multiplier 1.5 becomes 15 for both speed and currentSpeed, and the
            // unscaled 10 is kept for the restore.
            movable.speed = movable.currentSpeed = movable.speed * speed;
        }

        // 攻撃系ステータスの変更
        Weapon weapon = gameObject.GetComponent<Weapon>();
        if(weapon != null) {
            originalAttack = weapon.attack ;
            weapon.attack = weapon.attack * attack;
        }

        // Rage Fieldエフェクトを追加
        // エフェクトの出現
        effectMesh = GameObject.Instantiate((GameObject)SceneSystem.ASSET.preLoadAsset<GameObject> ("Prefabs/effects/Battle/Eff_Battle_Rage Field_Passive", AssetSystem.LoadAssetMode.RESOURCES));
        // エフェクトの位置を調整
        effectMesh .transform.localPosition = Vector3.zero;
        effectMesh .transform.localScale = Vector3.one;
        effectMesh.transform.rotation = Quaternion.identity;
        // ターゲットのオブジェクト配下へ移動+角度をリセット
        effectMesh.transform.SetParent(gameObject.transform, false);
        // 艦体の少し浮いたところにエフェクトを持ってくる
        Vector3 tmpPosition = effectMesh.transform.position;
        // Only the world height is replaced, so the effect keeps the ship's X and Z and hovers at
        // y 1.5 whatever the ship's own height.
        tmpPosition.y = 1.5f;
        effectMesh.transform.position = tmpPosition;
    }

    void Update(){
        if (!isActive) {
            return;
        }

        // 持続時間を処理
        time += Time.deltaTime;
        // The saved values are written back rather than divided by the multiplier, so with attack
        // multiplier 2 an attack of 50 becomes 100 and then returns to exactly 50.
        if(time >= duration) {
            // 持続時間が終了したので移動系ステータスを元に戻す
            Movable movable = gameObject.GetComponent<Movable>();
            if (movable != null) {
                movable.speed = movable.currentSpeed = originalSpeed;
            }
            // 持続時間が終了したので攻撃系ステータスを元に戻す
            Weapon weapon = gameObject.GetComponent<Weapon>();
            if(weapon != null) {
                gameObject.GetComponent<Weapon>().attack = originalAttack;
            }

            // Rage Fieldエフェクトを削除
            Destroy (effectMesh);

            // 無効化
            Destroy (this);
        }
    }
}
