/*
 * Drives a healer unit. At Start it gathers player-alliance Status objects as allies. Once four
 * seconds have accumulated, each frame either searches injured allies for the nearest one or, with
 * an ally chosen, sets the Weapon target and Movable waypoint by distance. heal() applies this
 * unit's Status attack to the chosen ally.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Healable : MonoBehaviour
{
	public List<GameObject> allies = new List<GameObject>();
	public List<GameObject> injured = new List<GameObject>();
	public GameObject closestAlly;
	/// <summary>
	/// Reset to 10000 before each search, so allies farther away than that are never chosen.
	/// </summary>
	public float closestDistance;
	private float distance;
	private float time;

	// Use this for initialization
	void Start ()
	{
		this.refreshHealable();
	}

	// Update is called once per frame
	void Update ()
	{
		this.time += Time.deltaTime;

		// time is never reset, so after the first four seconds the logic runs every frame.
		if(this.time < 4f)
		{
			return;
		}

		if(this.allies == null)
		{
			return;
		}

		this.closestDistance = 10000;
		this.injured.Clear();
		// Without a chosen ally, any ally whose health differs from its maxHealth goes into
		// injured, and the nearest of those is picked.
		if (this.closestAlly == null) {
			for (int i = 0; i < this.allies.Count; i++){
				if(this.allies[i] == null)
				{
					this.allies.RemoveAt(i);
					return;
				}
				if(this.allies[i].GetComponent<HealthSystem>().health != this.allies[i].GetComponent<HealthSystem>().maxHealth)
				{
					this.injured.Add(this.allies[i]);
				}
			}
			for(int j = 0; j < this.injured.Count; j++){
				if(this.injured[j] == null)
				{
					this.injured.RemoveAt(j);
				}
				if(this.injured[j].GetComponent<HealthSystem>().health >= this.injured[j].GetComponent<HealthSystem>().maxHealth)
				{
					this.injured.RemoveAt(j);
					continue;
				}else{
					this.distance = Vector3.Distance(this.injured[j].gameObject.transform.position, this.transform.localPosition);
					if(this.distance < this.closestDistance)
					{
						this.closestDistance = this.distance;
						this.closestAlly = this.injured[j].gameObject;
					}
				}
			}
		} else if (this.closestAlly != null) {
			// An ally back at full health is released, and the next frame searches again.
			if(this.closestAlly.GetComponent<HealthSystem>().health >= this.closestAlly.GetComponent<HealthSystem>().maxHealth)
			{
				this.closestAlly = null;
				return;
			}
			// Two thresholds are used. With range 10, the weapon targets the ally within 15 units
			// and movement stops within 10. Between 10 and 15 the unit both targets the ally and
			// keeps moving toward it.
			if(Vector3.Distance(this.closestAlly.transform.localPosition, this.gameObject.transform.localPosition) < this.gameObject.GetComponent<Status>().range+5)
			{
				UnityEngine.Debug.Log("In range - stop");
				this.gameObject.GetComponent<Weapon>().target = this.closestAlly;
			}else{
				this.gameObject.GetComponent<Weapon>().target = null;
			}
			if(Vector3.Distance(this.closestAlly.transform.localPosition, this.gameObject.transform.localPosition) < this.gameObject.GetComponent<Status>().range)
			{
				this.gameObject.GetComponent<Movable>().waypoint = this.gameObject.transform.localPosition;
			}else{
				this.gameObject.GetComponent<Movable>().waypoint = this.closestAlly.transform.localPosition;
			}
		}
	}

	private void refreshHealable()
	{
		// Allies are collected once; units created after Start are not added.
		Status[] get = (Status[]) UnityEngine.Object.FindObjectsOfType (typeof(Status));
		for(int i = 0; i < get.Length; i++)
		{
			if(get[i].gameObject.GetComponent<Status>().alliance == Status.TYPE_PLAYER && get[i].gameObject.GetComponent<Status>().id != 23 )
			{
				this.allies.Add(get[i].gameObject);
			}
		}
	}

	public void heal()
	{
		if(closestAlly != null)
		{
			closestAlly.GetComponent<HealthSystem>().heal((float)this.gameObject.GetComponent<Status>().attack);
		}
	}

}
