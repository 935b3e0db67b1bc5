/*
 * Turns one battle log entry from JSON into typed fields, reading each value under a short numeric
 * string key defined by the constants. The units and skills used in the battle are collected into
 * the single useUnit list, and the four element values are stored as rounded percentages.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class TABattleLogData
{
    /// <summary>
    /// The keys are the numbers 0 to 19 as strings, and the constructor reads all twenty of them.
    /// Each constant must match the key the JSON uses, or that field silently gets its default.
    /// </summary>
    public const string TA_LOG_DATA_ID_INC_ID = "0";
    public const string TA_LOG_DATA_ID_AREA = "1";
    public const string TA_LOG_DATA_ID_POINT = "2";
    public const string TA_LOG_DATA_ID_DATE = "3";
    public const string TA_LOG_DATA_ID_OUTCOME = "4";
    public const string TA_LOG_DATA_ID_PLAYER_ID = "5";
    public const string TA_LOG_DATA_ID_PLAYER_NAME = "6";
    public const string TA_LOG_DATA_ID_PLAYER_LEVEL = "7";
    public const string TA_LOG_DATA_ID_PLAYER_TROPHIES = "8";
    public const string TA_LOG_DATA_ID_CAPITAL_ID = "9";
    public const string TA_LOG_DATA_ID_CAPITAL_LEVEL = "10";
    public const string TA_LOG_DATA_ID_CAPITAL_HP = "11";
    public const string TA_LOG_DATA_ID_CAPITAL_BEFORE_HP = "12";
    public const string TA_LOG_DATA_ID_USE_UNIT = "13";
    public const string TA_LOG_DATA_ID_USE_SKILL = "14";
    public const string TA_LOG_DATA_ID_REPLAY_ID = "15";
    public const string TA_LOG_DATA_ID_ELEMENT_1 = "16";
    public const string TA_LOG_DATA_ID_ELEMENT_2 = "17";
    public const string TA_LOG_DATA_ID_ELEMENT_3 = "18";
    public const string TA_LOG_DATA_ID_ELEMENT_4 = "19";

    public int incID;
    public int area;
    public int point;
    public DateTime date;
    public int outcome;
    public string playerID;
    public string playerName;
    public int playerLevel;
    public int playerTrophies;
    public int capitalID;
    public int capitalLevel;
    public int capitalHp;
    public int capitalBeforeHp;
    public string replayID;
    public int element1;
    public int element2;
    public int element3;
    public int element4;
    /// <summary>
    /// Holds both units and skills, with all unit entries added before any skill entry.
    /// </summary>
    public List<UseObject> useUnit = new List<UseObject>();

    public TABattleLogData(JSONNode json)
    {
        incID = json[TA_LOG_DATA_ID_INC_ID].AsInt;
        area = json[TA_LOG_DATA_ID_AREA].AsInt;
        point = json[TA_LOG_DATA_ID_POINT].AsInt;
        // Parsed and then converted to UTC. A string that DateTime.Parse cannot read throws, and
        // the whole entry fails.
        date = DateTime.Parse(json[TA_LOG_DATA_ID_DATE].ToString()).ToUniversalTime();
        outcome = json[TA_LOG_DATA_ID_OUTCOME].AsInt;
        playerID = json[TA_LOG_DATA_ID_PLAYER_ID].ToString();
        playerLevel = json[TA_LOG_DATA_ID_PLAYER_LEVEL].AsInt;
        playerName = json[TA_LOG_DATA_ID_PLAYER_NAME].ToString();
        playerTrophies = json[TA_LOG_DATA_ID_PLAYER_TROPHIES].AsInt;
        capitalID = json[TA_LOG_DATA_ID_CAPITAL_ID].AsInt;
        capitalHp = json[TA_LOG_DATA_ID_CAPITAL_HP].AsInt;
        capitalLevel = json[TA_LOG_DATA_ID_CAPITAL_LEVEL].AsInt;
        capitalBeforeHp = json[TA_LOG_DATA_ID_CAPITAL_BEFORE_HP].AsInt;

        // Iterating AsObject visits each member's value, so the member keys themselves are
        // ignored.
        foreach (KeyValuePair<string, JSONNode> pair in json[TA_LOG_DATA_ID_USE_UNIT].AsObject)
        {
            useUnit.Add(new UseObject(pair.Value));
        }

        // Skills go into the same useUnit list after the units, with nothing marking which entries
        // are skills.
        foreach (KeyValuePair<string, JSONNode> pair in json[TA_LOG_DATA_ID_USE_SKILL].AsObject)
        {
            useUnit.Add(new UseObject(pair.Value));
        }

        replayID = json[TA_LOG_DATA_ID_REPLAY_ID].ToString();
        // Fractions become whole percentages: 0.456 * 100 = 45.6, which rounds to 46.
        element1 = Mathf.RoundToInt(json[TA_LOG_DATA_ID_ELEMENT_1].AsFloat * 100);
        element2 = Mathf.RoundToInt(json[TA_LOG_DATA_ID_ELEMENT_2].AsFloat * 100);
        element3 = Mathf.RoundToInt(json[TA_LOG_DATA_ID_ELEMENT_3].AsFloat * 100);
        element4 = Mathf.RoundToInt(json[TA_LOG_DATA_ID_ELEMENT_4].AsFloat * 100);
    }

    /// <summary>
    /// One used unit or skill, with its id, count and level read from the id, amount and level
    /// keys.
    /// </summary>
    public class UseObject
    {
        public int id;
        public int amount;
        public int level;

        public UseObject(JSONNode json)
        {
            id = json["id"].AsInt;
            amount = json["amount"].AsInt;
            level = json["level"].AsInt;
        }
    }
}
