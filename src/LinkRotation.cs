/*
 * Copies the target's Euler angles every frame, scaled per axis by axes.
 */
using UnityEngine;

public class LinkRotation : MonoBehaviour {
	public Transform	target;
	public Vector3 		axes = new Vector3(1,1,1);
	
	void Update () {
		transform.eulerAngles = Vector3.Scale(target.eulerAngles, axes);
	}
}
