/*
 * Each frame, finds a same-alliance capital Status to use as deployer, then copies its local
 * rotation once: drones put it on their body child and zero their own rotation, while other
 * objects take it themselves.
 */
using UnityEngine;

public class DroneDeployable : MonoBehaviour
{
	public GameObject deployer;
	public bool didInit;
	
	private void Update()
	{
		if (deployer == null)
			{
				var myStat = GetComponent<Status>();
				var allMask = myStat.alliance;
				foreach(var one in Status.getAllStatusObject())
					{
						if(one.idType == Status.ID_TYPE_CAPITAL && one.alliance == allMask)
							{
								deployer = one.gameObject;
								break;
							}
					}
			}
		
		// didInit limits the copy to one run, because non-drones keep this component and Update
		// afterwards.
		if (!didInit && deployer != null)
			{
				didInit = true;
				var myStat = GetComponent<Status>();
				
				if(myStat.idType == Status.ID_TYPE_DRONE)
					{
						transform.FindChild("body").localEulerAngles = deployer.transform.localEulerAngles;
						transform.eulerAngles = Vector3.zero;
						Destroy(this);
					}
				else
					{
						gameObject.transform.localEulerAngles = deployer.transform.localEulerAngles;
					}
			}
	}
}
