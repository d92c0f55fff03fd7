/*
 * Rotates the object every frame by rotateSpeed degrees per second around its local axes.
 */
using UnityEngine;

public class Spin : MonoBehaviour {
	public Vector3	rotateSpeed = new Vector3(0, 1, 0);
	
	void Update () {
		transform.Rotate(rotateSpeed * Time.deltaTime);
	}
}
