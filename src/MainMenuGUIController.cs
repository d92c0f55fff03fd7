/*
 * Draws the main menu. On the left, below the screen centre, are the play and settings buttons,
 * and on the right is the best distance. PLAY picks the next scene from tutorial progress, and
 * SETTINGS swaps this object for the settings GUI object.
 */
using UnityEngine;

public class MainMenuGUIController : MonoBehaviour
{
    public float menuHWidth = 400f;
    public float menuHeight = 250f;
    public float menuRightColTopMargin = 10f;

    public GameObject settingsGUI;
    public GUIStyle playButtonStyle;
    public GUIStyle settingsButtonStyle;
    public GUIStyle scoreBGStyle;
    public GUIStyle scoreLabelStyle;
    public GUIStyle scoreStyle;

    private string hiscoreString;

    // Screen size
    private float sw;
    private float sh;
    private Matrix4x4 guiMatrix;

    void Start()
    {
        // Formatted once at start, so the score does not change while this menu stays active.
        hiscoreString = PlayerProfile.Instance.BestDistance.ToString("#,###,##0");

        GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
    }

    private void OnGUI()
    {
        GUI.matrix = guiMatrix;

        // Both columns are menuHWidth wide. The left column ends at the centre line and the right
        // one starts there, offset down by menuRightColTopMargin.
        GUILayout.BeginArea(new Rect(sw / 2f - menuHWidth, sh - menuHeight, menuHWidth, menuHeight));
        GUILayout.BeginVertical();
        if (GUILayout.Button("PLAY", playButtonStyle))
        {
            PressedPlay();
        }
        if (GUILayout.Button("SETTINGS", settingsButtonStyle))
        {
            // Deactivating this object stops its OnGUI, so only the settings GUI is drawn until
            // something reactivates this one.
            gameObject.SetActive(false);
            settingsGUI.SetActive(true);
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(sw / 2f, sh - menuHeight + menuRightColTopMargin, menuHWidth, menuHeight));
        GUILayout.BeginVertical(scoreBGStyle);
        GUILayout.Label("HIGH SCORE", scoreLabelStyle);
        GUILayout.Label(hiscoreString, scoreStyle);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private void PressedPlay()
    {
        // Players who have not finished the tutorial go to the Main scene instead of the Garage.
        if (PlayerProfile.Instance.TutorialComplete)
        {
            Application.LoadLevel("Garage");
        }
        else
        {
            Application.LoadLevel("Main");
        }
    }
}
