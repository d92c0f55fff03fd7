/*
 * Sets the application's target frame rate to fps once, on Awake.
 */
using UnityEngine;

public class SetFPS : MonoBehaviour {
	public	int	fps = 60;
	
	void Awake(){
		Application.targetFrameRate = fps;
	}
}
