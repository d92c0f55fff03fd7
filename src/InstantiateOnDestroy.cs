/*
 * Spawns prefab at this object's position and rotation when the object is destroyed.
 */
using UnityEngine;

public class InstantiateOnDestroy : MonoBehaviour {
	public GameObject	prefab;
	
	void OnDestroy(){
		Instantiate(prefab, transform.position, transform.rotation);
	}
}
