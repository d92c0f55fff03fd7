/*
 * On Awake, moves the GUITexture to the screen origin and stretches its pixel inset over the whole
 * screen.
 */
using UnityEngine;

public class FullScreenGUITexture : MonoBehaviour {
	void Awake(){
		transform.position = new Vector3(0, 0, transform.position.z);
		guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}
}
