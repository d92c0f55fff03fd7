/*
 * Helpers for immediate-mode GUI scaling: layouts are written for a height of 640, and a matrix
 * scales them to the real screen.
 */
using UnityEngine;

public static class GUIUtils {
    public static readonly Rect UnitRect = new Rect(0f, 0f, 1f, 1f);

    public static int BaseScreenHeight {
        get {
            return 640;
        }
    }
    
    public static float AspectRatio {
        get {
            return (float)Screen.width / Screen.height;
        }
    }

    public static float GetAutoResizeScale() {
        return Screen.height / (float) BaseScreenHeight;
    }

    public static void GetAutoResizeVariables(ref float baseWidth, ref float baseHeight, ref Matrix4x4 guiMatrix) {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        
        baseHeight = BaseScreenHeight;
        // Base width keeps the screen's aspect ratio. A 1280×720 screen gives baseHeight 640,
        // baseWidth ≈ 1137.8 and scale 720/640 = 1.125.
        baseWidth = (screenWidth / screenHeight) * baseHeight;
        
        float autoResizeScale = screenHeight / baseHeight;
        guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, 
            new Vector3(autoResizeScale, autoResizeScale, 1f));
    }

    public static void DrawTexture(GUIStyle guiStyle, Rect parentRect,
                                   float offsetX = 0f, float offsetY = 0f) {
        // Places the texture at the parent rect's corner, shifted by the style's left and top
        // margins plus the offsets. It is sized to the style's fixed size and shows the whole
        // texture.
        Rect textureRect = parentRect;
        textureRect.x += guiStyle.margin.left + offsetX;
        textureRect.y += guiStyle.margin.top + offsetY;
        textureRect.width = guiStyle.fixedWidth;
        textureRect.height = guiStyle.fixedHeight;
        GUI.DrawTextureWithTexCoords(textureRect, guiStyle.normal.background, GUIUtils.UnitRect);
    }
} 
