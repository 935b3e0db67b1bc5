/*
 * Runs the symbol picker. On enable it copies the committed settingSymbol into a preview symbol
 * and rebuilds twenty emblem and twenty field toggles from hidden templates. Selection callbacks
 * take effect only after a short delay. Picking a toggle changes only the preview; OnOK copies the
 * preview back to settingSymbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAllianceSymbolEdit : MonoBehaviour
{
	public UIAllianceSystem system;

	public UIAllianceSymbol settingSymbol;

	public UIAllianceSymbol symbol;

	public UIGrid emblemGrid;

	public GameObject emblemCloneObject;

	public UIGrid fieldGrid;

	public GameObject fieldCloneObject;

	private List<GameObject> emblemList = new List<GameObject>();

	private List<GameObject> fieldList = new List<GameObject>();

	/// <summary>
	/// Stays false until Delay finishes, so toggle callbacks fired while the lists are built are
	/// ignored.
	/// </summary>
	private bool isReciveCallback;

	public void OnEnable()
	{
		this.isReciveCallback = false;
		this.symbol.fieldNo = this.settingSymbol.fieldNo;
		this.symbol.emblemNo = this.settingSymbol.emblemNo;
		this.symbol.refresh();
		foreach (GameObject gameObject in this.emblemList)
		{
			// Destroy takes effect only at frame end, so old clones are hidden first.
			gameObject.SetActive(false);
			UnityEngine.Object.Destroy(gameObject);
		}
		this.emblemList.Clear();
		// The template is switched on while cloning so copies start active, then off again; clone
		// n shows the two-digit sprite n, matching UIAllianceSymbol's numbering.
		this.emblemCloneObject.SetActive(true);
		int num = 1;
		while (num <= 20)
		{
			GameObject gameObject1 = UnityEngine.Object.Instantiate<GameObject>(this.emblemCloneObject);
			gameObject1.transform.FindChild("Sprite (emblem)").GetComponent<UISprite>().spriteName = string.Format("Symbol_{0:00}", num);
			gameObject1.transform.parent = this.emblemCloneObject.transform.parent;
			gameObject1.transform.localScale = Vector3.one;
			this.emblemList.Add(gameObject1);
			if (this.symbol.emblemNo == num)
			{
				// Only the clone matching the current number starts checked.
				gameObject1.GetComponent<UIToggle>().startsActive = true;
			}
			num++;
		}
		this.emblemCloneObject.SetActive(false);
		foreach (GameObject gameObject1 in this.fieldList)
		{
			gameObject1.SetActive(false);
			UnityEngine.Object.Destroy(gameObject1);
		}
		this.fieldList.Clear();
		this.fieldCloneObject.SetActive(true);
		int num1 = 1;
		while (num1 <= 20)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.fieldCloneObject);
			gameObject2.transform.FindChild("Sprite (field)").GetComponent<UISprite>().spriteName = string.Format("AlliesSymbol_BG_{0:00}", num1);
			gameObject2.transform.parent = this.fieldCloneObject.transform.parent;
			gameObject2.transform.localScale = Vector3.one;
			this.fieldList.Add(gameObject2);
			if (this.symbol.fieldNo == num1)
			{
				gameObject2.GetComponent<UIToggle>().startsActive = true;
			}
			num1++;
		}
		this.fieldCloneObject.SetActive(false);
		this.fieldGrid.Reposition();
		this.emblemGrid.Reposition();
		base.StartCoroutine(this.Delay());
	}

	public IEnumerator Delay()
	{
		yield return new WaitForSeconds(0.1f);
		this.isReciveCallback = true;
		yield break;
	}

	public void onEmblemSelect()
	{
		if (!this.isReciveCallback)
		{
			return;
		}
		Debug.Log("onEmblemSelect");
		// The toggle's list position plus one becomes the number, e.g. the third clone gives 3; a
		// toggle outside the list gives 0, which refresh shows as hidden.
		this.symbol.emblemNo = this.emblemList.IndexOf(UIToggle.current.gameObject) + 1;
		this.symbol.refresh();
	}

	public void onFieldSelect()
	{
		if (!this.isReciveCallback)
		{
			return;
		}
		Debug.Log("onFieldSelect");
		this.symbol.fieldNo = this.fieldList.IndexOf(UIToggle.current.gameObject) + 1;
		this.symbol.refresh();
	}

	public void OnOK()
	{
		Debug.Log("OnOK");
		this.settingSymbol.emblemNo = this.symbol.emblemNo;
		this.settingSymbol.fieldNo = this.symbol.fieldNo;
		this.settingSymbol.refresh();
	}
}
