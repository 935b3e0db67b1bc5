/*
 * Acts as a charge-up object: after 0.5 seconds of frame time it calls weapon.fireTurret1 on the
 * target and destroys itself. If the weapon or the target is gone first, it destroys itself
 * without firing.
 */
using UnityEngine;

public class Turret1Charge : MonoBehaviour {
	
	private const float time = 0.5f;
	
	public Weapon weapon;
	public GameObject target;
	/// <summary>
	/// Elapsed charge time; it is public, so a caller can give it a head start.
	/// </summary>
	public float count;
	
	// Update is called once per frame
	void Update () 
	{
		if( weapon == null )
		{
			SceneSystem.ASSET.Destroy( this.gameObject );
			return ;
		}
		
		if( target == null )
		{
			SceneSystem.ASSET.Destroy( this.gameObject );
			return ;
		}
		
		// ready
		count += Time.deltaTime;
		if( time <= count )
		{
			weapon.fireTurret1( target );
			SceneSystem.ASSET.Destroy( this.gameObject );
			return ;
		}
	}
}
