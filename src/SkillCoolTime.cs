/*
 * Gates skill use with a cool time that grows with each use. The first use is free because entry 0
 * is 0; each use() then moves to the next entry, capped at the last, so the default table gives
 * 10, 15, 20, 25, then 30 s.
 */
using UnityEngine;

public class SkillCoolTime : MonoBehaviour {
    public float coolTime { get; private set; }
    public float processTime { get; private set; }
    private int useCount;
    private float[] coolTimeTable = { 0, 10f, 15f, 20f, 25f, 30f };

    // Use this for initialization
	void Awake () {
        useCount = 0;
        setCoolTime();
	}
    void Update() {
        if (!usable) {
            processTime += Time.deltaTime;
        }
    }

    public bool usable {
        get {
            if (processTime >= coolTime) {
                return true;
            }
            return false;
        }
    }

    public void setCoolTimeTable(float[] table) {
        if (table != null && table.Length > 0) {
            // A new table takes effect at the next use; the current cool time is kept.
            coolTimeTable = table;
        }
    }

    void setCoolTime() {
        int index = useCount;
        if (index >= coolTimeTable.Length) {
            index = coolTimeTable.Length - 1;
        }
        coolTime = coolTimeTable[index];
        processTime = 0;
    }

    public bool use() {
        if (usable) {
            useCount++;
            setCoolTime();
            return true;
        }
        return false;
    }
}
