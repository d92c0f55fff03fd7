/*
 * Launches bombs forward from the owner and gives each one a lifetime that Start derives once from
 * the weapon multiplier.
 */
using UnityEngine;

public class BombWeapon : Weapon 
{
	public GameObject bombPrefab;
	private float bombLifeTime;
	public Vector3 shotPosition = new Vector3(0.0f, 0.5f, 1.0f);
	public Vector3 shotSpeed = new Vector3(0.0f, 5.0f, 10.0f);
	
	internal override void Start()
	{
		// Multiplier 103 gives lifetime 3, and 50 stays 50.
		if(this.multiplier >= 100.0f)
		{
			this.bombLifeTime = this.multiplier - 100.0f;
		}
		else
		{
			this.bombLifeTime = this.multiplier;
		}
	}
	
	internal override void StartFire()
	{
		//create bomb instance
		GameObject bomb = Instantiate(this.bombPrefab) as GameObject;
		
		//positioning and velocity
		bomb.transform.position = transform.position + this.shotPosition;
		// Only the owner's z velocity carries over, so an owner at z velocity 20 gives the bomb
		// (0, 5, 30).
		bomb.rigidbody.velocity = new Vector3(0.0f, 0.0f, this.rigidbody.velocity.z) + this.shotSpeed;
		bomb.rigidbody.angularVelocity = Random.insideUnitSphere * Physics.maxAngularVelocity;
		
		//assign lifetime to bomb instance
		bomb.GetComponent<Bomb>().bombLifeTime = this.bombLifeTime;
	}
}
