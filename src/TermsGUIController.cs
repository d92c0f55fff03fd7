/*
 * Loads three text parts from Resources at start and shows them in a padded scroll view; the close
 * button hides it and reactivates objectToRestoreActive.
 */
using UnityEngine;

public class TermsGUIController : MonoBehaviour {
	public GameObject objectToRestoreActive;
	public GUIStyle textStyle;
	public GUIStyle closeButtonStyle;
	public float paddingV = 15f;
	public float paddingH = 15f;
	
	string[] tosString;
	int tosPartNum = 3;
	Vector2 scrollPos = Vector2.zero;
	float sw;
	float sh;
	Matrix4x4 guiMatrix;
	
	private void Start() {
		tosString = new string[tosPartNum];
		
		for(int i=0; i<tosPartNum; i++) {
			// Paths are tos/tos_part1 to tos/tos_part3; tosPartNum sets both the loop count and
			// the array size.
			tosString[i] = (Resources.Load("tos/tos_part" + (i+1)) as TextAsset).text;
		}
		
		GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
	}
	
	private void OnGUI() {
		GUI.matrix = guiMatrix;
		
		// Padding is taken from both sides; with sw 1280 and paddingH 15 the area is 1250 wide.
		GUILayout.BeginArea(new Rect(paddingH, paddingV, sw - paddingH * 2, sh - paddingV * 2));
		
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		
		for(int i=0; i<tosPartNum; i++) {
			GUILayout.Label(tosString[i], textStyle);
		}
		
		GUILayout.EndScrollView();
		
		GUILayout.EndArea();
		
		//close button that closes gui (and restores the previous screen)
		if(GUI.Button(new Rect(sw - closeButtonStyle.fixedWidth, 0, closeButtonStyle.fixedWidth, closeButtonStyle.fixedHeight), string.Empty, closeButtonStyle)) {
			gameObject.SetActive(false);
			objectToRestoreActive.SetActive(true);
		}
	}	
}
