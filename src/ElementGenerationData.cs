/*
 * Tracks one element refinement: setFromJson marks the record initialized, stores its start and
 * end times as UTC, and builds the element being produced. requireInstantDiamonds prices finishing
 * it now from the time left.
 */
using System;
using UnityEngine;

public class ElementGenerationData
{
    public bool initialized = false;

    public System.DateTime refineStart = DateTime.MinValue;
    public System.DateTime refineEnd = DateTime.MinValue;
    public ElementData elementData;


    public ElementGenerationData()
    {
    }

    public void setFromJson(SimpleJSON.JSONNode json)
    {
        Debug.Log(json.ToString());

        this.initialized = true;

        Debug.Log(json["genStart"].ToString());
        Debug.Log(json["genEnd"].ToString());
        this.refineStart = DateTime.Parse(json["genStart"].ToString()).ToUniversalTime();
        this.refineEnd = DateTime.Parse(json["genEnd"].ToString()).ToUniversalTime();
    
        this.elementData = new ElementData(json["level"].AsInt, json["pow"].AsInt, json["color"].ToString(), json["slot"].ToString());
    }

    public int requireInstantDiamonds
    {
        get
        {
            // Remaining seconds are refineEnd minus the current UTC time; before setFromJson,
            // refineEnd is DateTime.MinValue, so this value is hugely negative.
            return DataSystem.calcDiamondCostOfTime((float)(this.refineEnd - TimeSystem.UtcNow).TotalSeconds);
		}
	}
}
