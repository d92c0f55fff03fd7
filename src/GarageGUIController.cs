/*
 * Runs the garage screen with Unity's immediate-mode GUI, showing the selected car's upgrade
 * stats, an upgrade purchase button, car switching arrows, a start button and the player's coin
 * total. Start builds the lookup tables from AppConstants and then calls UpdateCarInfo, which
 * caches everything OnGUI draws for the current car. The arrow buttons, a flick on the main camera
 * and a successful purchase all change state through GarageGameController or PlayerProfile and
 * then call UpdateCarInfo again, so the cached values stay in step with the selection.
 */
using System.Collections.Generic;
using SimpleJSON;
using TouchScript.Gestures;
using UnityEngine;

public class GarageGUIController : MonoBehaviour
{
    public float upgradePanelWidth = 400f;
    public float upgradePanelHeight = 400f;
    public float upgradePanelYPosPercent = .4f;
    public float switchPanelWidth = 400f;
    public float switchPanelHeight = 80f;
    public float switchPanelXPosPercent = .3f;
    public float switchPanelYPosPercent = .8f;

    public GameObject upgradeFXPrefab;
    public Texture coinTexture;

    public GUIStyle upgradePanelStyle;
    public GUIStyle upgradeButtonStyle;
    public GUIStyle upgradeDimButtonStyle;
    public GUIStyle upgradeBarStyle;
    public GUIStyle upgradeLabelStyle;
    public GUIStyle upgradeTitleStyle;
    public GUIStyle switchLabelStyle;
    public GUIStyle switchLeftButtonStyle;
    public GUIStyle switchRightButtonStyle;
    public GUIStyle startButtonStyle;
    public GUIStyle titleStyle;
    public GUIStyle coinStyle;
    public GUIStyle coinIconStyle;
    public GUIStyle lockedLabelStyle;
    public GUIStyle lockedIconStyle;

    private GarageGameController gc;
    private ParticleSystem[] upgradeFXs;

    private bool currCarMaxUpgraded;
    private bool canAffordCurrUpgrade;
    private bool currCarLocked;
    private int currCarLevel;
    /// <summary>
    /// Normalized current stat per upgrade key, filled by UpdateCarInfo for every key in
    /// upgradeInfoStrings so the lookups in OnGUI always find an entry.
    /// </summary>
    private Dictionary<string, float> currCarValues;
    /// <summary>
    /// Normalized stat the car would have at the next upgrade level, keyed like currCarValues.
    /// </summary>
    private Dictionary<string, float> currCarNextValues;
    /// <summary>
    /// Maps each upgrade key to its display label, and its key order sets the row order in OnGUI.
    /// </summary>
    private Dictionary<string, string> upgradeInfoStrings;
    private JSONNode normMaxValues;
    private string carPrefabName;
    private string carName;

    private float sw;
    private float sh;
    private Matrix4x4 guiMatrix;

    /// <summary>
    /// Order matters here: gc, the dictionaries and normMaxValues must exist before the final
    /// UpdateCarInfo call, which reads all of them.
    /// </summary>
    void Start()
    {
        gc = GameObject.FindWithTag("GameController").GetComponent<GarageGameController>();
        currCarValues = new Dictionary<string, float>();
        currCarNextValues = new Dictionary<string, float>();
        normMaxValues = AppConstants.Get("garageMaxValues");
        upgradeInfoStrings = new Dictionary<string, string>();
        JSONClass upgradeShowLabels = (JSONClass)AppConstants.Get("garageShowLabels");
        foreach (string k in upgradeShowLabels.Keys)
        {
            upgradeInfoStrings.Add(k, upgradeShowLabels[k]);
        }

        // Fills the virtual screen size sw, sh and the matrix that OnGUI applies, so all layout
        // values below are in that virtual space.
        GUIUtils.GetAutoResizeVariables(ref sw, ref sh, ref guiMatrix);

        var flickGesture = GameObject.FindWithTag("MainCamera").GetComponent<FlickGesture>();
        flickGesture.StateChanged += HandleFlick;

        // The effect is spawned once as a child of this object, and its particle systems are
        // cached so BuyUpgrade can replay them without creating new objects.
        GameObject upgradeFX = Instantiate(upgradeFXPrefab) as GameObject;
        upgradeFX.transform.parent = transform;
        upgradeFXs = upgradeFX.GetComponentsInChildren<ParticleSystem>();

        UpdateCarInfo();
    }

    void OnGUI()
    {
        GUI.matrix = guiMatrix;

        GUI.Label(new Rect(0, 0, sw / 2f, titleStyle.fixedHeight), "GARAGE", titleStyle);

        GUILayout.BeginArea(new Rect(sw - upgradePanelWidth, (sh * upgradePanelYPosPercent) - (upgradePanelHeight / 2f), 
            upgradePanelWidth, upgradePanelHeight), upgradePanelStyle);
        GUILayout.BeginVertical();
        // The stored upgrade level is shown plus one, so stored level 0 is displayed as LEVEL 1.
        GUILayout.Label("LEVEL " + (PlayerProfile.Instance.GetPlayerUpgradeLevel(carPrefabName) + 1), upgradeTitleStyle);

        foreach (KeyValuePair<string, string> entry in upgradeInfoStrings)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(entry.Value, upgradeLabelStyle);
            // An empty label reserves the bar's layout slot, and the bars themselves are drawn
            // into that rect during Repaint, since GetLastRect is only reliable then.
            GUILayout.Label(string.Empty, upgradeBarStyle);
            if (Event.current.type.Equals(EventType.Repaint))
            {
                // next bar
                float val = currCarNextValues[entry.Key];
                Rect rBar = GUILayoutUtility.GetLastRect();
                // The width and the texture-coordinate width both use the normalized value, so the
                // texture is cropped, not stretched. For example, a value of 0.6 with a fixedWidth
                // of 200 gives a 120-pixel bar showing the left 60% of the texture.
                rBar.width = val * upgradeBarStyle.fixedWidth;
                Rect rSrc = new Rect(0f, 0f, val, 1f);
                GUI.DrawTextureWithTexCoords(rBar, upgradeBarStyle.hover.background, rSrc);

                // curr bar
                val = currCarValues[entry.Key];
                rBar.width = val * upgradeBarStyle.fixedWidth;
                rSrc.width = val;
                GUI.DrawTextureWithTexCoords(rBar, upgradeBarStyle.active.background, rSrc);
            }

            GUILayout.EndHorizontal();
        }

        int upgradeCost = PlayerProfile.Instance.GetPlayerUpgradeCost(carPrefabName);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The checks run in this order, so a locked car shows LOCKED even when it is also at max
        // level, and the max-level case wins over affordability when the cost is 0.
        if (currCarLocked)
        {
            GUILayout.Label(new GUIContent("LOCKED"), upgradeDimButtonStyle);
        }
        else if (currCarMaxUpgraded)
        {
            GUILayout.Label(new GUIContent("MAX LEVEL!"), upgradeDimButtonStyle);
        }
        else if (canAffordCurrUpgrade)
        {
            // GUILayout.Button returns true on the click event, so BuyUpgrade runs once per click,
            // and its UpdateCarInfo call changes what this branch shows on the next pass.
            if (GUILayout.Button(new GUIContent(upgradeCost + " UPGRADE", coinTexture), upgradeButtonStyle))
            {
                BuyUpgrade();
            }
        }
        else
        {
            GUILayout.Label(new GUIContent(upgradeCost + " UPGRADE", coinTexture), upgradeDimButtonStyle);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(sw * switchPanelXPosPercent - switchPanelWidth / 2f,
            sh * switchPanelYPosPercent - switchPanelHeight / 2f, switchPanelWidth, switchPanelHeight));
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(string.Empty, switchLeftButtonStyle))
        {
            MoveSelection(-1);
        }
        GUILayout.Label(carName, switchLabelStyle);
        if (GUILayout.Button(string.Empty, switchRightButtonStyle))
        {
            MoveSelection(1);
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // Locked cars get no start button, so ConfirmCar can only be reached for an unlocked
        // selection.
        if (!currCarLocked && GUI.Button(new Rect(sw - startButtonStyle.fixedWidth, sh - startButtonStyle.fixedHeight, startButtonStyle.fixedWidth, startButtonStyle.fixedHeight), string.Empty, startButtonStyle))
        {
            gc.ConfirmCar();
        }

        // Coins label
        GUILayout.BeginArea(new Rect(sw / 2f, 0, sw / 2f, sh / 4f));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The "#,##0" format groups thousands, so 1234567 shows as 1,234,567 and 0 shows as 0.
        GUILayout.Label(PlayerProfile.Instance.Coins.ToString("#,##0"), coinStyle);
        GUILayout.Label(string.Empty, coinIconStyle);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        if (currCarLocked)
        {
            Rect r = new Rect(sw * switchPanelXPosPercent - lockedLabelStyle.fixedWidth / 2f,
                sh * .5f - lockedLabelStyle.fixedHeight / 2f, lockedLabelStyle.fixedWidth, lockedLabelStyle.fixedHeight);
            // Reads the unlock score from carsData again on each GUI pass and appends "m" as the
            // unit.
            GUI.Label(r, "UNLOCK AT\n" + AppConstants.Get("carsData")[carPrefabName]["unlockScore"].Value + "m", lockedLabelStyle);
            GUIUtils.DrawTexture(lockedIconStyle, r, 0f, 0f);
        }
    }

    /// <summary>
    /// Changes the selection in the game controller first, so UpdateCarInfo reads the newly
    /// selected car.
    /// </summary>
    private void MoveSelection(int direction)
    {
        gc.MoveSelection(direction);
        UpdateCarInfo();
    }

    /// <summary>
    /// Plays every cached particle system and the sound before the purchase, then refreshes the
    /// cached info so the level, cost, bars and affordability reflect the new level.
    /// </summary>
    private void BuyUpgrade()
    {
        foreach (ParticleSystem ps in upgradeFXs)
        {
            ps.Play();
        }

        SoundFXManager.Instance.Play("GarageUpgrade");

        PlayerProfile.Instance.BuyCarUpgrade(carPrefabName);

        UpdateCarInfo();
    }

    private void UpdateCarInfo()
    {
        // The car's identity comes from the PlayerCarDetail component on the controller's current
        // car, and it is the key for the carsData, upgrade and unlock lookups.
        carPrefabName = gc.CurrentCar.GetComponent<PlayerCarDetail>().carPrefabName;
        carName = AppConstants.Get("carsData")[carPrefabName]["name"];
        foreach (KeyValuePair<string, string> entry in upgradeInfoStrings)
        {
            // player current level
            currCarValues[entry.Key] = PlayerProfile.Instance.GetPlayerUpgradeValue(carPrefabName, entry.Key) / normMaxValues[entry.Key].AsFloat;

            // next upgrade level
            currCarNextValues[entry.Key] = PlayerProfile.Instance.GetUpgradeValue(carPrefabName, PlayerProfile.Instance.GetPlayerUpgradeLevel(carPrefabName) + 1, entry.Key) / normMaxValues[entry.Key].AsFloat;
        }

        // A cost of 0 is treated as the sign that no further upgrade exists.
        currCarMaxUpgraded = PlayerProfile.Instance.GetPlayerUpgradeCost(carPrefabName) == 0;

        canAffordCurrUpgrade = PlayerProfile.Instance.Coins >= PlayerProfile.Instance.GetPlayerUpgradeCost(carPrefabName);

        currCarLocked = PlayerProfile.Instance.BestDistance < AppConstants.Get("carsData")[carPrefabName]["unlockScore"].AsFloat;

        // update car select button sprite
        if (gc.CurrentCarIndex == 0)
        {
            switchLeftButtonStyle.normal.background = switchLeftButtonStyle.onHover.background;
            switchLeftButtonStyle.active.background = switchLeftButtonStyle.onHover.background;
        }
        else
        {
            switchLeftButtonStyle.normal.background = switchLeftButtonStyle.onNormal.background;
            switchLeftButtonStyle.active.background = switchLeftButtonStyle.onActive.background;
        }

        // The last index is the carsData entry count minus one, and the right arrow is styled the
        // same way as the left one at index 0.
        if (gc.CurrentCarIndex == AppConstants.Get("carsData").Count - 1)
        {
            switchRightButtonStyle.normal.background = switchRightButtonStyle.onHover.background;
            switchRightButtonStyle.active.background = switchRightButtonStyle.onHover.background;
        }
        else
        {
            switchRightButtonStyle.normal.background = switchRightButtonStyle.onNormal.background;
            switchRightButtonStyle.active.background = switchRightButtonStyle.onActive.background;
        }
    }

    private void HandleFlick(object sender, TouchScript.Events.GestureStateChangeEventArgs e)
    {
        if (e.State == Gesture.GestureState.Recognized)
        {
            // check which direction to move
            if ((sender as FlickGesture).ScreenFlickVector.x < 0)
            {
                MoveSelection(1);
            }
            else
            {
                MoveSelection(-1);
            }
        }
    }

    private void HandleTap(object sender, TouchScript.Events.GestureStateChangeEventArgs e)
    {
        if (e.State == Gesture.GestureState.Recognized)
        {
        }
    }
}
