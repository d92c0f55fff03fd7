/*
 * Destroys the object as soon as its world y position falls below yBound.
 */
using UnityEngine;

public class DestroyByY : MonoBehaviour {
	public float yBound;

	void Update(){
		if(transform.position.y < yBound)
			Destroy(gameObject);
	}
}
