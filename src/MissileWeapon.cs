/*
 * Launches one accelerating missile ahead of the shooter when firing starts. At max level
 * (multiplier of 100 or more) it adds a left missile once 40% of the active time has passed and a
 * right one after 80%. Here activeDuration is not derived from the multiplier.
 */
using UnityEngine;

public class MissileWeapon : Weapon {
	public GameObject missilePrefab;

	public Vector3 shotPosition = new Vector3(0, 0.5f, 1);
	public float shotSpeed = 5;
	public float shotAccel = 10;

	private float lastTFired = 0;

	internal override void Start () {
		
	}

	internal override void StartFire() {
		var missile = (GameObject)Instantiate(missilePrefab);
		missile.transform.position = transform.position + shotPosition;
		missile.rigidbody.velocity = new Vector3(0, 0, rigidbody.velocity.z + shotSpeed);
		missile.GetComponent<ConstantAcceleration>().acceleration = new Vector3(0, 0, shotAccel);
		// Resetting lastTFired lets each new burst fire its extra missiles again.
		lastTFired = 0;
	}

	internal override void FireUpdate() {
		if(multiplier >= 100.0f) {
			// tActive rises from 0 to 1 over the burst; a duration of 5 with 2 seconds left gives
			// 0.6.
			float tActive = 1 - ActiveTimer / activeDuration;

			//fire 2 extra missiles at 0.4 and 0.8
			if(lastTFired < 0.4f && tActive > 0.4f) {
				var missile = (GameObject)Instantiate(missilePrefab);
				missile.transform.position = transform.position + shotPosition + new Vector3(-1, 0, -0.75f);
				missile.rigidbody.velocity = new Vector3(0, 0, rigidbody.velocity.z + shotSpeed);
				missile.GetComponent<ConstantAcceleration>().acceleration = new Vector3(0, 0, shotAccel);
				// Storing tActive makes each branch fire once: after the first extra missile the
				// value is past 0.4, and after the second it is past 0.8.
				lastTFired = tActive;
			}
			else if(lastTFired < 0.8f && tActive > 0.8f) {
				var missile = (GameObject)Instantiate(missilePrefab);
				missile.transform.position = transform.position + shotPosition + new Vector3(1, 0, -0.75f);
				missile.rigidbody.velocity = new Vector3(0, 0, rigidbody.velocity.z + shotSpeed);
				missile.GetComponent<ConstantAcceleration>().acceleration = new Vector3(0, 0, shotAccel);
				lastTFired = tActive;
			}
		}
	}
}
