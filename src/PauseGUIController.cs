/*
 * Draws the pause menu over the game: resume and the close button call Unpause, restart and lobby
 * load a scene, and settings swaps this screen for the settings screen.
 */
using UnityEngine;

public class PauseGUIController : MonoBehaviour {
	public float dialogWidth = 600;
	public float dialogHeight = 300;
	public GameObject settingsGUI;
	public GUIStyle buttonRowStyle;
	public GUIStyle titleStyle;
	public GUIStyle closeButtonStyle;
	
	private GameController gc;
	private float sw;
	private float sh;
	private Matrix4x4 guiMatrix;
	
	private void Start() {
		this.gc = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
	}

	private void Update() {
		//this is for fullscreening while in pause menu
		if(sw < sh) {
			GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
		}
	}
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		GUI.Label(new Rect(0f, 0f, sw / 2f, titleStyle.fixedHeight), "PAUSED", titleStyle);
		
		GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2, (sh - dialogHeight) / 2, dialogWidth, dialogHeight));
		if(GUILayout.Button("RESUME", buttonRowStyle)) {
			gc.Unpause();
		}
		
		if(GUILayout.Button("RESTART", buttonRowStyle)) {
			// Time scale is static and was set to zero by pausing, so it is restored before
			// loading or the loaded scene would stay frozen.
			Time.timeScale = 1f;
			Application.LoadLevel(Application.loadedLevel);
		}

        if (GUILayout.Button("SETTINGS", buttonRowStyle))
        {
            settingsGUI.SetActive(true);
			gameObject.SetActive(false);
        }

        if (GUILayout.Button("LOBBY", buttonRowStyle))
        {
            Time.timeScale = 1f;
            Application.LoadLevel("MainMenu");
        }
		
		GUILayout.EndArea();
		
		//close button that closes gui (and resumes back game)
		if(GUI.Button(new Rect(sw - closeButtonStyle.fixedWidth, 0, closeButtonStyle.fixedWidth, closeButtonStyle.fixedHeight), string.Empty, closeButtonStyle)) {
			gc.Unpause();
		}
	}
}
