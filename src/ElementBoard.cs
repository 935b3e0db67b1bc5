/*
 * Holds a player's elements as a list sorted by ElementType value, built from a JSON object keyed
 * by color and then by slot. After loading, every ElementType has an entry, with missing ones
 * padded as level-0, power-0 placeholders, so lookups by type and the wrapping previous/next
 * navigation run over the full set. getElementCollectState compares a candidate element against
 * the board's entry of the same type.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using SimpleJSON;

public class ElementBoard
{
    public List<ElementData> hasElements = new List<ElementData>();
    
    public ElementBoard()
    {
    }
    public ElementBoard(JSONNode json)
    {
        setFromJson(json);
    }

    public void setFromJson(JSONNode json)
    {
		#pragma warning disable 0219
		#pragma warning disable 0168
        // A null input returns before Clear, leaving the previous contents in place.
        if (json == null)
            return;
        this.hasElements.Clear();
        HashSet<ElementType> hasSet = new HashSet<ElementType>();
        foreach( var color in json.AsObject){
            foreach( var slot in color.Value.AsObject){
                // Only red, green and blue keys are read; any other color key is skipped.
                if( ElementColor.enumable().Contains(color.Key)){
                    var e = new ElementData(slot.Value["level"].AsInt, slot.Value["pow"].AsInt, color.Key, slot.Key);
                    hasSet.Add(e.type);
                    this.hasElements.Add(e);
                }

            }

        }
        
        
        // Fills gaps: each type not loaded above gets an empty entry at its own color and slot.
        foreach( var type in ((ElementType[])Enum.GetValues(typeof(ElementType))).Cast<ElementType>())
        {
            if( !hasSet.Contains(type)){
                var e = new ElementData(0, 0, type.GetElementColor(), type.GetElementSlot().ToString());
                this.hasElements.Add(e);
            }
        }
        // Sorting by enum value makes list order independent of JSON key order, and the
        // previous/next navigation follows this order.
        this.hasElements.Sort((ElementData x, ElementData y) => 
                                          {
            return (int)x.type - (int)y.type;
        });
    }

    public float getElementPower(ElementType elementType)
    {
        var obj = this.hasElements.Find(x => x.type == elementType);
        
        if (obj != null){
            // The stored power is divided by 100: a power of 250 returns 2.5.
            return (int)obj.power / 100.0f;
        }else{
            return 0.0f;
        }
    }

    public ElementData getElementData(ElementType elementType)
    {
        var obj = this.hasElements.Find(x => x.type == elementType);
        return obj;
    }

    public ElementData getPrevElementData(ElementData current)
    {
        int index = this.hasElements.IndexOf(current);
        
        // Steps back with wraparound: from index 0 it returns the last entry, and an element not
        // in the list (IndexOf gives -1) also lands on the last.
        index--;
        if( index < 0)
            index = this.hasElements.Count - 1;
        
        return this.hasElements[index];
    }
    
    public ElementData getNextElementData(ElementData current)
    {
        int index = this.hasElements.IndexOf(current);
        
        // Steps forward with wraparound: past the last entry it returns the first, and an element
        // not in the list (-1) also yields the first.
        index++;
        if( index == this.hasElements.Count)
            index = 0;
        
        return this.hasElements[index];
    }
    
    /// <summary>
    /// A missing or empty current entry counts as Set; otherwise powers decide, e.g. current 120
    /// against next 150 gives Upper, current 150 against next 120 gives Lower.
    /// </summary>
    public ElementCollectState getElementCollectState(ElementData next)
    {
        var current = getElementData( next.type);
        
        if( current == null )
        {
            return ElementCollectState.Set;
        }
        
        if( current.isEmpty){
            return ElementCollectState.Set;
        }
        
        if( next.power == current.power)
        {
            return ElementCollectState.Equal;
        }
        else if ((int)next.power > (int)current.power)
        {
            return ElementCollectState.Upper;
        }
        else
        {
            return ElementCollectState.Lower;
        }
    }
    	
}
