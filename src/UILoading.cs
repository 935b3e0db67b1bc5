/*
 * Animates a loading screen with two independent coroutine loops, each stepping after its own
 * interval. One loop shows the localized label with zero up to dotMax dots. The other lights zero
 * up to all of the gauge sprites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using DG.Tweening;

public class UILoading : MonoBehaviour {

	int dotLoopCount = 0;
	[SerializeField] UILabel label;

	[Header("GaugeLoop")]
	[SerializeField] UISprite[] gaugeSprites;
	const string GAUGE_ON = "Loading_GaugeON";
	const string GAUGE_OFF = "Loading_GaugeOFF";
	int gaugeLoopCount = 0;


	[Header("DotLoop")]
	string loadingText = "Loading";
	string dot = ".";
	[SerializeField]
	float dotLoopInterval = 1.0f;
	[SerializeField]
	int dotMax = 5;

	[SerializeField]
	float gaugeLoopInterval = 1.0f;




	void Start () {
		loadingText = Localizable.parse("MSG_LOADING");

		StartCoroutine(dotLoop());
		StartCoroutine(gaugeLoop());
	}

	IEnumerator dotLoop() {
		while(true) {
			label.text = loadingText;

			for(int i = 0; i < dotLoopCount; i++) {
				label.text += dot;
			}

			yield return new WaitForSeconds(dotLoopInterval);
			dotLoopCount++;
			// With dotMax 5, the text runs from no dots up to five dots, then back to none.
			if(dotLoopCount > dotMax) {
				dotLoopCount = 0;
			}
		}
	}

	IEnumerator gaugeLoop() {
		while(true) {
			for(int i = 0; i < gaugeSprites.Length; i++) {
				if(i < gaugeLoopCount) {
					gaugeSprites[i].spriteName = GAUGE_ON;
				}
				else {
					gaugeSprites[i].spriteName = GAUGE_OFF;
				}
			}

			yield return new WaitForSeconds(gaugeLoopInterval);
			gaugeLoopCount++;
			// With three sprites, the loop shows 0, 1, 2 and then 3 lit, and the next step wraps
			// back to 0.
			if(gaugeLoopCount > gaugeSprites.Length) {
				gaugeLoopCount = 0;
			}
		}
	}
}
