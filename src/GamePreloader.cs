/*
 * Shows a random hint dialog with a loading label for a configured time, then loads the Main
 * scene. Start picks the hint, reads the duration, computes the scaled GUI size and starts the
 * timed load.
 */
using UnityEngine;
using System.Collections;

public class GamePreloader : MonoBehaviour {
	public float dialogWidth = 600f;
	public float dialogHeight = 300f;
	public string msgTitle = "TIP";
	public string msgBody = "Lorem ipsum dolor sit amet, consectetur adipisicing elit.";
	public float waitDuration = 2f;
	public GUIStyle titleStyle;
	public GUIStyle bodyStyle;
	
	float sw;
	float sh;
	Matrix4x4 guiMatrix;
	
	private void Start() {
		SimpleJSON.JSONNode jn = AppConstants.Get("hintMessages");
		// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
		// Count - 1.
		jn = jn[Random.Range(0, jn.Count)];
		msgTitle = jn["title"];
		msgBody = jn["body"];
		
		AppConstants.SetIfExists("preloaderDuration", ref waitDuration);
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
		StartCoroutine(LoadLevelCoroutine());
	}
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		// Centres the dialog; with sw 1280 and the default width 600 it starts at x 340.
		GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2, (sh - dialogHeight) / 2, dialogWidth, dialogHeight));
		GUILayout.BeginVertical();
		GUILayout.Label(msgTitle, titleStyle);
		GUILayout.Label(msgBody, bodyStyle);
		GUILayout.EndVertical();
		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(0f, sh*0.8f, sw, sh*0.2f));		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Loading . . .", bodyStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private IEnumerator LoadLevelCoroutine() {
		yield return new WaitForSeconds(waitDuration);
		Application.LoadLevel("Main");
	}
}
