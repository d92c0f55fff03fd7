/*
 * Translates the object in its local space by direction times speed per second.
 */
using UnityEngine;

public class Move : MonoBehaviour {
	public Vector3	direction = new Vector3(0, 0, 1);
	public float	speed = 1;
	
	void Update () {
		transform.Translate(speed * direction * Time.deltaTime);
	}
}
