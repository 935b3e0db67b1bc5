/*
 * Builds a finished operation's summary from JSON together with its battle log entries, which are
 * parsed one by one and sorted newest first.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Serialization;

public class TALogData
{

    public int titanType;
    public DateTime opEnd;
    public int point;
    public int currentPoint;
    public string localizeKey;
    public int outcome;

    public List<TABattleLogData> battleLogs = new List<TABattleLogData>();

    public TALogData(JSONNode json)
    {
        titanType = json["titanType"].AsInt;
        opEnd = DateTime.Parse(json["opEnd"].ToString()).ToUniversalTime();
        point = json["point"].AsInt;
        currentPoint = json["currentPoint"].AsInt;
        localizeKey = json["localizeKey"].ToString();
        // Outcome is 1 only when the points match exactly, for example 200 of 200; otherwise it is
        // 0.
        outcome = (point == currentPoint) ? 1 : 0;

        battleLogs.Clear();
        foreach (JSONNode node in json["attackLog"].AsArray)
        {
            battleLogs.Add(new TABattleLogData(node));
        }
        battleLogs.Sort((TABattleLogData x, TABattleLogData y) =>
        {
            // The negated comparison reverses the order, so the latest date comes first.
            return -(DateTime.Compare(x.date, y.date));
        });
    }
}
