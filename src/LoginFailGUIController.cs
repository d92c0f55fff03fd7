/*
 * Shows a centred connection-error dialog in raw screen pixels, with no scaling matrix. RETRY asks
 * StormApi to log in again, and START loads the Garage scene anyway.
 */
using UnityEngine;

public class LoginFailGUIController : MonoBehaviour
{
    public float dialogWidth = 600f;
    public float dialogHeight = 300f;

    public GUIStyle titleStyle;
    public GUIStyle bodyStyle;
    public GUIStyle buttonStyle;

    void OnGUI()
    {
        float sw = Screen.width;
        float sh = Screen.height;

        // Subtracting the dialog size from the screen size and halving centres the dialog. For
        // example, an 800-wide screen with a 600-wide dialog starts at x 100.
        GUILayout.BeginArea(new Rect((sw - dialogWidth) / 2f, (sh - dialogHeight) / 2f,
            dialogWidth, dialogHeight));
        GUILayout.BeginVertical();
        GUILayout.Label("Connection Error", titleStyle);
        GUILayout.Label("Login failed. Please check your internet connection and try again.", bodyStyle);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("RETRY", buttonStyle))
        {
            StormApi.Instance.PerformLogin();
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("START", buttonStyle))
        {
            Application.LoadLevel("Garage");
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
