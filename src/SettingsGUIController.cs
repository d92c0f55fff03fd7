/*
 * Draws the settings screen with a terms-of-service button and toggles for notifications, sounds
 * and music. Start creates the terms screen hidden and points its close button back here; this
 * screen's own close button reactivates objectToRestoreActive, which the game controller sets to
 * the pause screen.
 */
using UnityEngine;

public class SettingsGUIController : MonoBehaviour {
	public GameObject tosPrefab;
	public GameObject objectToRestoreActive;
	public float dialogWidth = 600;
	public float dialogHeight = 300;
	public float titleHeight = 128;
	public GUIStyle buttonRowStyle;
	public GUIStyle titleStyle;
	public GUIStyle closeButtonStyle;
	
	private GameObject tosGUI;
	private float sw;
	private float sh;
	private Matrix4x4 guiMatrix;
		
	private void Start() {
		// Created once per settings screen, so opening the terms again reuses the same hidden
		// object.
		tosGUI = Instantiate(tosPrefab) as GameObject;
		tosGUI.GetComponent<TermsGUIController>().objectToRestoreActive = gameObject;
		tosGUI.SetActive(false);
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
	}
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		GUI.Label(new Rect(0f, 0f, sw, titleHeight), "SETTINGS", titleStyle);
		
		GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2, (sh - dialogHeight) / 2, dialogWidth, dialogHeight));
		if(GUILayout.Button("TERMS OF SERVICE", buttonRowStyle)) {
			gameObject.SetActive(false);
			tosGUI.SetActive(true);
		}
		
		// Each label is rebuilt from the current state on every GUI pass.
		if(GUILayout.Button("NOTIFICATIONS : " + (PushNotifier.Enabled ? "ON" : "OFF"), buttonRowStyle)) {
			if(PushNotifier.Enabled) {
				PushNotifier.Disable();
			} else {
				PushNotifier.Enable();
			}
		}
		
		if(GUILayout.Button("SOUNDS : " + (AppSoundManager.SoundsEnabled ? "ON" : "OFF"), buttonRowStyle)) {
			AppSoundManager.ToggleSounds();
		}
		
		if(GUILayout.Button("MUSIC : " + (AppSoundManager.MusicEnabled ? "ON" : "OFF"), buttonRowStyle)) {
			AppSoundManager.ToggleMusic();
		}	

		GUILayout.EndArea();
		
		//close button that closes gui (and restores the previous screen)
		if(GUI.Button(new Rect(sw - closeButtonStyle.fixedWidth, 0, closeButtonStyle.fixedWidth, closeButtonStyle.fixedHeight), string.Empty, closeButtonStyle)) {
			// Hides this screen before restoring the previous one so only one of them draws at a
			// time.
			gameObject.SetActive(false);
			objectToRestoreActive.SetActive(true);
		}
	}	
}
