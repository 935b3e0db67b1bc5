/*
 * Holds one area of an operation as parsed from JSON, with an attacker window set afterwards
 * through setAttackerInfo. Its flags are recomputed from the stored fields on each read, and its
 * name comes from the parent operation by index.
 */
using System;
using SimpleJSON;
using UnityEngine.Serialization;

[Serializable]
public class TAAreaData
{
    public string name = string.Empty;
    public string areaID = string.Empty;

    public TAOperationData parentOperation;
    public int index;

    public bool isCore;
    public int level;
    public int point;
    public int currentPoint;
    public float healthPercent = 100f;

    public string attackerName = string.Empty;
    public DateTime attackEndTime = DateTime.MinValue;

    public TAAreaData(TAOperationData parent, int index, JSONNode data)
    {
        this.index = index;
        parentOperation = parent;
        parseFromJSON(data);
    }

    public bool destroyed
    {
        // Points reaching the total, for example 200 of 200, mark the area destroyed.
        get { return currentPoint >= point; }
    }

    public bool isAttacking
    {
        get
        {
            UnityEngine.Debug.LogFormat("PlayerName:{0}, EndTime{1:o}", attackerName, attackEndTime);
            // Needs a non-empty attacker name and an end time still ahead of the current UTC time;
            // the field defaults fail both checks. It also logs on every read.
            return !string.IsNullOrEmpty(attackerName) && attackEndTime > TimeSystem.UtcNow;
        }
    }

    public void parseFromJSON(JSONNode json)
    {
        isCore = json["isCore"].AsBool;
        level = json["level"].AsInt;
        name = json["name"].ToString();
        point = json["point"].AsInt;
        currentPoint = json["currentPoint"].AsInt;
        areaID = json["_id"].ToString();

        if (json["healthPercent"] == null) {
            // When no value is sent, it is derived from the points: point 200 and currentPoint 50
            // give 150 / 200 * 100 = 75.
            healthPercent = (float)(point - currentPoint) / point * 100f;
        } else {
            healthPercent = json["healthPercent"].AsFloat;
        }
    }

    public void setAttackerInfo(string attackerName, DateTime endTime)
    {
        this.attackerName = attackerName;
        attackEndTime = endTime;
    }

    public string getAreaName()
    {
        return parentOperation.getAreaName(index);
    }
}
