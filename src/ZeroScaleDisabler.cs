/*
 * Deactivates direct children whose world scale has collapsed to nearly zero and reactivates them
 * once it grows again, checking every frame while autoDisable is set.
 */
using UnityEngine;
using System.Collections.Generic; 

public class ZeroScaleDisabler : MonoBehaviour 
{
	public struct Data
	{
		public Transform transfrom;
		public GameObject gameObject;
		public int depth;
	};

	private const float MIN_RANGE = 0.000001f;
	/// <summary>
	/// 1e-12 equals MIN_RANGE squared, so comparing sqrMagnitude matches a scale magnitude under
	/// 1e-6 without taking a square root.
	/// </summary>
	private const float SQR_MIN_RANDE = 0.000000000001f;

	public bool autoDisable = true;
	private List<Data> targetDataList = new List<Data>();

	/*------------------------------------
	 * Functions
	 *------------------------------------*/
	void Start()
	{
		// Children are captured once here; children added later are not tracked.
		foreach (Transform child in transform)
		{
			Data newData;
			newData = new Data();
			newData.transfrom = child;
			newData.gameObject = child.gameObject;
			targetDataList.Add(newData);
		}
	}

	void Update()
	{
		if (autoDisable) {
			excute ();
		}
	}

	public void excute()
	{
		// Skipped while this object is inactive in the hierarchy, so the children keep their last
		// state.
		if (gameObject.activeInHierarchy) 
		{
			for(int i = 0, max = targetDataList.Count; i < max; ++i)
			{
				Data currentData = targetDataList[i];
				
				if( currentData.transfrom.lossyScale.sqrMagnitude < SQR_MIN_RANDE)
				{
					// SetActive is called only when the state would change.
					if (currentData.gameObject.activeSelf == true)
						currentData.gameObject.SetActive(false);
				}
				else
				{
					if (currentData.gameObject.activeSelf == false)
						currentData.gameObject.SetActive(true);
				}
			}
		}
	}
}
