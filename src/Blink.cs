/*
 * Toggles the renderer on and off each time more than period seconds have passed.
 */
using UnityEngine;

public class Blink : MonoBehaviour {
	public	float	period = 1.0f;
	private float	timer = 0.0f;
	
	void Update(){
		timer += Time.deltaTime;
		if(timer > period){
			renderer.enabled = !renderer.enabled;
			timer = 0;
		}
	}
}
