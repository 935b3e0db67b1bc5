/*
 * Fixed-size array of JSON nodes whose indexer setter raises onSetData with the written index, so
 * listeners learn which slot changed.
 */
using System;
using SimpleJSON;


public class DataList
{
	public event Action<int> onSetData;

	public SimpleJSON.JSONNode this[int i]
	{
		set
		{
			list[i] = value;
			if (onSetData != null)
			{
				onSetData(i);
			}
		}
		get
		{
			return list[i];
		}
	}

	/// <summary>
	/// Swaps in a fresh array of the same length with every slot empty, without raising onSetData.
	/// </summary>
	public void reset()
	{
		list = new JSONNode[this.list.Length];
	}

	SimpleJSON.JSONNode[] list;
	
	public DataList(int length)
	{
		this.list = new SimpleJSON.JSONNode[length];
	}
}
