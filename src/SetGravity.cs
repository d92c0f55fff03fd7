/*
 * Replaces the global physics gravity with this vector once, on Awake.
 */
using UnityEngine;

public class SetGravity : MonoBehaviour {
	public Vector3	gravity = new Vector3(0, -20, 0);
	
	void Awake() {
		Physics.gravity = gravity;
	}
}
