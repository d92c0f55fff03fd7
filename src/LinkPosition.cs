/*
 * Follows the target's position scaled per axis by axes, plus the object's own Start position as a
 * fixed offset.
 */
using UnityEngine;

public class LinkPosition : MonoBehaviour {
	public Transform	target;
	private Vector3		offset;
	public Vector3 		axes = new Vector3(1,1,1);
	
	void Start(){
		offset = transform.position;
	}
	
	void Update () {
		// An axis factor of 0 keeps only the offset on that axis.
		transform.position = Vector3.Scale(target.position, axes) + offset;
	}
}
