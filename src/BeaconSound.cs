/*
 * Counts time and calls playBeaconSnd twice: on the first Update, and again once one second has
 * passed.
 */
using UnityEngine;

public class BeaconSound : MonoBehaviour
{
	public float time = 0;
	public int playCount = 0;
	private void Update(){
		time += Time.deltaTime;
		
		if((time >= 0f && playCount < 1)){
			playBeaconSnd();
			playCount ++;
		}
		
		if((time >= 1f && playCount < 2)){
			playBeaconSnd();
			playCount ++;
		}
	}
	
	private void playBeaconSnd(){
	}
}
