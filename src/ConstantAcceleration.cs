/*
 * Applies a fixed, mass-independent acceleration to the Rigidbody on every physics step.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ConstantAcceleration : MonoBehaviour {
	public Vector3 acceleration;
	
	void FixedUpdate(){
		rigidbody.AddForce(acceleration, ForceMode.Acceleration);
	}
}
