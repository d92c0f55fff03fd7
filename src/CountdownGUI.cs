/*
 * Draws a countdown image centred in auto-resized GUI space, taking size and look from one of
 * several GUI styles. The last style shows first, ShowCountdown switches styles at once, and
 * AnimateCountdown tweens the chosen style's size.
 */
using UnityEngine;
using Holoville.HOTween;

public class CountdownGUI : MonoBehaviour {
    public GUIStyle[] countdownStyles;
    private GUIStyle currStyle;
    private float sw, sh;
    private Matrix4x4 guiMatrix;

    void Start () {
        currStyle = countdownStyles[countdownStyles.Length - 1];
        GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);
    }

    void OnGUI() {
        GUI.matrix = guiMatrix;
        GUI.Label(new Rect(
            (sw - currStyle.fixedWidth)/2f,
            (sh - currStyle.fixedHeight)/2f,
            currStyle.fixedWidth, currStyle.fixedHeight), string.Empty, currStyle);
    }
    
    public void ShowCountdown(int value) {
        currStyle = countdownStyles[value];
    }

    public void AnimateCountdown(int value, float inDuration, float outDuration) {
        // This changes the style object itself: it starts at 5× size, eases back to its size over
        // inDuration, then shrinks to half over outDuration. A fixedWidth of 100 goes 500 → 100 →
        // 50, and OnGUI reads it each frame, so the label resizes about the centre.
        currStyle = countdownStyles[value];
        float initWidth = currStyle.fixedWidth;
        float initHeight = currStyle.fixedHeight;
        currStyle.fixedWidth *= 5f;
        currStyle.fixedHeight *= 5f;
        Sequence seq = new Sequence();
        seq.Append(HOTween.To(currStyle, inDuration, 
                      new TweenParms()
                      .Prop("fixedWidth", initWidth, false)
                      .Prop("fixedHeight", initHeight, false)
                      .Ease(EaseType.EaseOutQuint)));
        seq.Append(HOTween.To(currStyle, outDuration, 
                      new TweenParms()
                      .Prop("fixedWidth", initWidth/2f, false)
                      .Prop("fixedHeight", initHeight/2f, false)
                      .Ease(EaseType.EaseInQuint)));
        seq.Play();
    }
}
