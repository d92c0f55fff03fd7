/*
 * Counts lifeTime down by frame time and destroys the object once it drops below zero.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour {
	public float lifeTime = 1.0f;
	
	void Update(){
		lifeTime -= Time.deltaTime;
		if(lifeTime < 0)
			Destroy(gameObject);
	}
}
