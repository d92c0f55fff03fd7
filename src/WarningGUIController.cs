/*
 * Shows a notice stored as JSON in PlayerPrefs, with an optional button back to the main menu;
 * without a stored notice it goes straight to the main menu.
 */
using UnityEngine;

public class WarningGUIController : MonoBehaviour {
	public float dialogWidth = 500f;
	public float dialogHeight = 300f;
	public string msgTitle = "NOTICE";
	public string msgBody = "You have received a warning. This is the warning body text.";
	public string msgButtonText = "OK";
	public bool hasButton = true;
	public GUIStyle titleStyle;
	public GUIStyle bodyStyle;
	public GUIStyle buttonStyle;

	float sw;
	float sh;
	Matrix4x4 guiMatrix;
	
	private void Start() {
		if(!PlayerPrefs.HasKey("mandatoryNoticeJSON")) {
			Application.LoadLevel("MainMenu");
			return;
		}
		
		SimpleJSON.JSONNode jn = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("mandatoryNoticeJSON"));
		// Only text and hasButton come from the JSON; the title keeps its serialized value.
		msgBody = jn["text"];
		// When hasButton is false OnGUI draws no button, so this screen offers nothing that leaves
		// it.
		hasButton = jn["hasButton"].AsBool;
		
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
	}
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2, (sh - dialogHeight) / 2, dialogWidth, dialogHeight));
		
		GUILayout.BeginVertical();
		GUILayout.Label(msgTitle, titleStyle);
		GUILayout.Label(msgBody, bodyStyle);
		
		if(hasButton) {
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button(msgButtonText, buttonStyle, GUILayout.MinWidth(150))) {
				Application.LoadLevel("MainMenu");
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
